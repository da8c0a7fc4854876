using System.Collections.Generic;

public class mydic
{
    private Dictionary<string, string> values = new Dictionary<string, string>();
    private Dictionary<string, string> changes = new Dictionary<string, string>();
    public mydic()
    {

    }
    /// <summary>
    /// Replaces the stored values with the given dictionary itself, not a copy, and leaves the
    /// pending changes as they are.
    /// </summary>
    public void setvalues(Dictionary<string, string> temp)
    {
        values = null;
        values = temp;
    }
    public void clear()
    {
        values.Clear();
        changes.Clear();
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
        // Every write also goes into changes, which collects what was written since the last
        // reupdata or clearupdata.
        set
        {
            values[i] = value;
            changes[i] = value;
        }
    }

    /// <summary>
    /// Hands over the collected changes and starts a new, empty set. Each change is returned only
    /// once.
    /// </summary>
    public Dictionary<string, string> reupdata()
    {
        Dictionary<string, string> re = changes;
        changes = new Dictionary<string, string>();
        return re;
    }

    /// <summary>
    /// Same as reupdata, but returns the changes as JSON text and discards the collected set.
    /// </summary>
    public string reupdatatext()
    {
        string re = Newtonsoft.Json.JsonConvert.SerializeObject(changes);
        clearupdata();
        return re;
    }

    public void clearupdata()
    {
        changes = new Dictionary<string, string>();
    }
}
