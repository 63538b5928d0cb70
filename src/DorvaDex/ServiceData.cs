/*
 * Base for service JSON records: Map fills one, and as a bool it tests for non-null.
 */
namespace DorvaDex.Data
{
	public class ServiceData
	{
		public virtual void Map(JSONObject json) { }

		public static implicit operator bool(ServiceData d) { return (object)d != null; }
	}
}
