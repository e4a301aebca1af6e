using System.Collections;

public class SolmeLioStringParser
{
    /* Format:
     * 
     * "key" = "value"
     * "key" = "value"
     */
    public static Hashtable Parse(string s)
    {
        Hashtable ret = new Hashtable();

        char[] splitters = {'\n'};
        string[] split = s.Split(splitters);

        foreach (string line in split)
        {
            if (line.StartsWith("\""))
            {
                // Only the first '=' splits, so a value may contain '='. Taking the text between
                // the first two quotes also drops a trailing '\r'. A side without a quote throws
                // IndexOutOfRangeException.
                string[] keyValPair = line.Split(new char[] {'='}, 2);
                if (keyValPair.Length > 1)
                {
                    string key = keyValPair[0];
                    key = key.Split('\"')[1];
                    string value = keyValPair[1];
                    value = value.Split('\"')[1];

                    // A key given twice keeps its last value.
                    ret[key] = value;
                }
            }
        }

        return ret;
    }
}
