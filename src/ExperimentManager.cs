/*
 * Keeps a table of named experiment variables taken from server responses and serves them as
 * strings or integers with caller defaults. Each response carrying a variables field replaces the
 * whole table, and responses without it leave the table untouched.
 */
using System.Collections.Generic;
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;

public class ExperimentManager : GameManager
{
    private Dictionary<string, string> variables;

    public ExperimentManager()
    {
        variables = new Dictionary<string, string>();
    }

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject response)
    {
        if (response.HasField("variables"))
        {
            variables.Clear();
            JSONObject variablesJSON = response.GetField("variables");
            foreach (JSONObject varJSON in variablesJSON.list)
            {
                // String values are stored bare, and any other JSON value is stored as its JSON
                // text, so the number 3 becomes "3" and parses later.
                variables.Add(varJSON.Key, varJSON.type == JSONObject.Type.STRING ? varJSON.str : "" + varJSON);
                Debug.Log("Experiment variable: " + varJSON.Key + "=" + varJSON);
            }
        }
    }

    public string getVariableString(string key, string def = null)
    {
        if (variables.ContainsKey(key))
        {
            return variables[key];
        }
        return def;
    }

    public int getVariableInt(string key, int def = 0)
    {
        string strValue = getVariableString(key, null);

        // TryParse overwrites result even on failure, so a non-numeric "abc" returns 0 rather than
        // def. Only a missing or empty value yields def.
        int result = def;
        if (!string.IsNullOrEmpty(strValue))
            int.TryParse(strValue, out result);

        return result;
    }
}
