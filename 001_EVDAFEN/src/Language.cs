using System;
using System.Collections;
using UnityEngine;




/// <summary>
/// Simple multi-language support.
/// </summary>
public class Language
{
    static Language _current;

	public Hashtable table = new Hashtable();

	/// <summary>
	/// The language set for this instance.
	/// </summary>
	public SystemLanguage language;

	/// <summary>
	/// Construct a instance of class Language and load the
	/// text table for one of the language codes: en, es, fr, it and de.
	/// </summary>
	/// <param name="pLanguage">p language.</param>
	public Language(SystemLanguage pLanguage)
	{
		this.language = pLanguage;

		string fileName = GetLanguageFileName(pLanguage);
		TextAsset languageFile = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		
		table = SolmeLioStringParser.Parse(languageFile.text);

	}

	/// <summary>
	/// Set the current language to one of the supported
	/// 5 (English, Spanish, French, Italian and German). If the
	/// language is not supported the default is English.
	/// </summary>
	/// <param name="language">Language.</param>
	public static void SetLanguage(SystemLanguage language)
	{
		_current = new Language(language);

	}




    public static string Get(string id)
    {
        // The first lookup loads the device language, so no setup call is needed.
        if(_current == null)
        {
            SetLanguage(Application.systemLanguage);
        }

        string str = (string)_current.table[id];

        // ?id is error string
        if (string.IsNullOrEmpty(str))
        {
            // A missing or empty phrase returns its key with a leading "?", e.g. "?score", so the
            // gap shows on screen.
            return "?"+id;
        }
        else
        {
            // The table keeps line breaks as a backslash followed by n; this turns them into real
            // newlines before the text is shown.
            str = str.Replace("\\n", "\n");
            return str;
        }

    }

    public static string Get(string id, string replacement)
    {
        return Get(id).Replace("%d", replacement);
    }
    public static string Get(string id, int replacement)
    {
        // Every "%d" is filled, e.g. "Level %d" with 3 gives "Level 3".
        return Get(id).Replace("%d", replacement.ToString());
    }




    static string GetLanguageFileName(SystemLanguage pLanguage)
    {
        string fileName = "en";

        // Any language not listed below, English included, keeps "en".
        switch (pLanguage.ToString().ToLower())
        {
            case "spanish":
                fileName = "es";
                break;
            case "italian":
                fileName = "it";
                break;
            case "french":
                fileName = "fr";
                break;
            case "german":
                fileName = "de";
                break;
        }

        return fileName;
    }



    public static string LanguageID
    {
        get
        {
            if(_current == null)
            {
                SetLanguage(Application.systemLanguage);
            }
            return Language.GetLanguageFileName(_current.language);
        }
    }


}
