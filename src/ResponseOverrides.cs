using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;

using DorvaDex;
using DorvaDex.Data;

/// <summary>
/// Response overrides allow locally stored JSON data to be used as a replacement
/// for server responses during development and debugging.
/// 
/// Override files are "*.json" files in the "ResponseOverrides" folder under the
/// persistent data path.
/// </summary>
	public class ResponseOverrides
	{
	    private static string responseOverridePath = Application.persistentDataPath + "/ResponseOverrides";
	
	    public static string[] GetOverrideFiles()
	    {
	        Directory.CreateDirectory(responseOverridePath);
	        return Directory.GetFiles(responseOverridePath, "*.json");
	    }
	
	    /// <summary>
	    /// Reports whether the given override file should be applied to an API call.
	    /// </summary>
	    /// <returns><c>true</c>, if the override applies, <c>false</c> otherwise.</returns>
	    /// <param name="file">Override file.</param>
	    /// <param name="apiCall">API call.</param>
	    /// <param name="set">Set.</param>
	    public static bool ShouldOverride(string file, string apiCall=null, bool? set=null){
	        // The file name is prefixed with the name of the grandparent directory, for example
	        // "dir/file" for dir/x/file.json.
	        var fileName = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file)))
	            + "/" + Path.GetFileNameWithoutExtension(file);
	        var val = false;
	        return val;
	    }
	
	    [System.Diagnostics.Conditional("UNITY_EDITOR")]
	    public static void Process(JSONObject json)
	    {
	    }
	
	    /// <summary>
	    /// Implements a simple substitution mechanism for time replacement:
	    /// "~NOW+600~" is replaced by the current time in seconds + 600s (10m)
	    /// </summary>
	    private static string SubstituteTime(string line)
	    {
	        // Only matches tokens written inside quotes, and the quotes are replaced too, so the
	        // JSON value becomes a bare number. An empty digit group, as in "~NOW+~", makes
	        // Int64.Parse throw.
	        var match = Regex.Match(line, @"""~NOW(?<sign>[+-])(?<seconds>[0-9]*)~""");
	        // build the list of substitutions so that we can service them starting
	        // from the end of the line.
	        var actions = new System.Collections.Generic.List<Action>();
	        while (match.Success)
	        {
	            int start = match.Index;
	            int count = match.Length;
	            int sign = match.Groups["sign"].Captures[0].Value == "+" ? 1 : -1;
	            // The time is captured when the match is found, so every token on a line shares
	            // the same clock reading.
	            long time = AbstractManagers.GameTime.seconds + sign * Int64.Parse(match.Groups["seconds"].Captures[0].Value);
	            actions.Add(delegate()
	                {
	                    line = line.Remove(start, count);
	                    line = line.Insert(start, time.ToString());
	                });
	            match = match.NextMatch();
	        }
	        // Replacing from the last match backwards keeps the earlier match indices valid even
	        // when the replacement length differs from the token length.
	        for (int i = actions.Count - 1; i >= 0; i--)
	        { actions[i](); }
	        return line;
	    }
	}
