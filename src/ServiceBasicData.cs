/*
 * Reads the common header of a server reply: time, version, a result flag with true as its
 * default, and a list of messages.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceBasicData : ServiceData {
	public ServiceBasicData() { }

	public ServiceBasicData( JSONObject json ) {
		Map( json );
	}

	public string TimeStamp { get; set; }
	public string Version { get; set; }
	public bool Result { get; set; }
	public List<string> ResultMessages { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		TimeStamp = json.ToJSONString( "time", string.Empty );
		Version = json.ToJSONString( "version", string.Empty );
		Result = json.ToJSONBool( "result", true );
		ResultMessages = json.ToJSONStringList( "result_message" );

		// The mere presence of invalid_credentials, whatever its value, replaces Version with a
		// marker text.
		if ( json.HasField( "invalid_credentials" ) ) {
			Version = "INVALID CREDENTIALS";
		}
	}

	/// <summary>
	/// Joins all messages with no separator, so "A" and "B" give "AB"; a null or empty list gives
	/// an empty string.
	/// </summary>
	public string ResultMessage {
		get {
			if ( ResultMessages == null ||ResultMessages.Count == 0 ) {
				return string.Empty;
			}

			string result = string.Empty;
			foreach ( string msg in ResultMessages ) {
				result += msg;
			}

			return result;
		}
	}
}
