using System.Collections.Generic;
using System.Xml;

namespace DorvaDex.Data
{
	public interface IXmlMapper<T>
	{
		T Map(XmlNode node);
	}

	// Reads every element named after T, at any depth, from one XML text.
	public class StaticDataProvider<T, TMapper> where TMapper : IXmlMapper<T>, new()
	{
		private readonly string _xml;

		public StaticDataProvider(string xml)
		{
			_xml = xml;
		}

		public List<T> SelectAll()
		{
			var list = new List<T>();
			if (string.IsNullOrEmpty(_xml)) return list;
			var doc = new XmlDocument();
			doc.LoadXml(_xml);
			var mapper = new TMapper();
			foreach (XmlNode node in doc.SelectNodes("//" + typeof(T).Name)) list.Add(mapper.Map(node));
			return list;
		}
	}
}
