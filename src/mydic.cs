using System.Collections.Generic;

public class mydic
{
    private Dictionary<string, string> values = new Dictionary<string, string>();
    private Dictionary<string, string> values1 = new Dictionary<string, string>();
    public mydic()
    {

    }
    /// <summary>
    /// Replaces the stored values with the given dictionary itself, not a copy, and leaves the
    /// pending changes in values1 as they are.
    /// </summary>
    public void setvalues(Dictionary<string, string> temp)
    {
        values = null;
        values = temp;
    }
    public void clear()
    {
        values.Clear();
        values1.Clear();
    }

    public string this[string i]
    {
        get
        {
            // Missing keys read as an empty string, never null. Callers test for string.Empty to
            // mean "not set".
            if (values.ContainsKey(i))
            {
                return values[i];
            }
            else
            {
                return string.Empty;
            }
        }
        // Every write also goes into values1, which collects the changes made since the last
        // reupdata or clearupdata.
        set
        {
            values[i] = value;
            values1[i] = value;
        }
    }

    /// <summary>
    /// Hands over the collected changes and starts a new, empty set. Each change is returned only
    /// once.
    /// </summary>
    public Dictionary<string, string> reupdata()
    {
        Dictionary<string, string> re = values1;
        values1 = new Dictionary<string, string>();
        return re;
    }

    /// <summary>
    /// Same as reupdata, but returns the changes as JSON text and discards the collected set.
    /// </summary>
    public string reupdatatext()
    {
        string re = Newtonsoft.Json.JsonConvert.SerializeObject(values1);
        clearupdata();
        return re;
    }

    public void clearupdata()
    {
        values1 = new Dictionary<string, string>();
    }
}
