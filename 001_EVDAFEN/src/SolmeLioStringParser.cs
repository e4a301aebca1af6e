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
                // Every '=' splits, so a value containing '=' keeps only the part before it.
                // Taking the text between the first two quotes also drops a trailing '\r'. A side
                // without a quote throws IndexOutOfRangeException.
                string[] keyValPair = line.Split(new char[] {'='});
                if (keyValPair.Length > 1)
                {
                    string key = keyValPair[0];
                    key = key.Split('\"')[1];
                    string value = keyValPair[1];
                    value = value.Split('\"')[1];

                    // Hashtable.Add throws ArgumentException on a duplicate key.
                    ret.Add(key, value);
                }
            }
        }

        return ret;
    }
}
