/*
 * Provides string-to-value conversions, fluent builders for string dictionaries, and XML node
 * readers that tolerate missing nodes by falling back to a caller-supplied default. Most XML
 * readers find their target with OptimSelectSingleNode, which matches only direct children by
 * name. They then convert the element's text or an attribute value with ToInt or ToBool. Overloads
 * without a default pass 0, false or an empty string to the full overload. EmptyNodeList stands in
 * for a missing result so callers can iterate without null checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace CardBabies.Utils
{
    public static class DataExtensions
    {
        #region Type Conversion Extensions

        /// <summary>
        /// Null or empty gives 0; otherwise Convert.ToInt32 parses the text, so "42" gives 42,
        /// while "abc" throws FormatException and a value beyond int range throws
        /// OverflowException.
        /// </summary>
        public static int ToInt(this string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                return Convert.ToInt32(val);
            }
            return 0;
        }

        /// <summary>
        /// Null or empty gives false. "1" and "0" are matched exactly first; other text goes to
        /// Convert.ToBoolean, which accepts "true" or "false" in any case and throws
        /// FormatException for anything else, such as "yes" or "2".
        /// </summary>
        public static bool ToBool(this string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                if (val == "1") return true;
                if (val == "0") return false;
                return Convert.ToBoolean(val);
            }
            return false;
        }


        /// <summary>
        /// True only when every character, after lowercasing, is an ASCII letter a-z or a digit
        /// 0-9; null or empty gives false, and a single underscore makes "ab_1" false.
        /// </summary>
        public static bool IsAlphaNumeric(this string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }

            //this is a very inefficient method, but it doesn't really matter in this case. if we were running this 100s of times per minute, it would matter. but we aren't so i leave it as is to keep it understandable for how it works
            string alphaNumericsString = "abcdefghijklmnopqrstuvwxyz0123456789";
            val = val.ToLower();
            for (int i = 0; i < val.Length; ++i)
            {
                if (!alphaNumericsString.Contains(val.Substring(i, 1)))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Dictionary Utilities

        /// <summary>
        /// Starts a one-entry dictionary from a key, so a chain like
        /// "id".WithParamVal(5).AndParam("name", "x") yields {id: "5", name: "x"}; int values are
        /// stored through ToString.
        /// </summary>
        public static Dictionary<string, string> WithParamVal(this string key, string val)
        {
            return new Dictionary<string, string> { { key, val } };
        }

        public static Dictionary<string, string> WithParamVal(this string key, int val)
        {
            return new Dictionary<string, string> { { key, val.ToString() } };
        }

        /// <summary>
        /// Adds to and returns the same dictionary rather than a copy, so the chain mutates the
        /// instance WithParamVal created; a repeated key makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, string> AndParam(this Dictionary<string, string> dict, string key, string val)
        {
            dict.Add(key, val);
            return dict;
        }

        public static Dictionary<string, string> AndParam(this Dictionary<string, string> dict, string key, int val)
        {
            dict.Add(key, val.ToString());
            return dict;
        }

        #endregion

        #region XmlNode Utilities

        /// <summary>
        /// Only a null node yields defaultValue; a present node with empty text gives 0 through
        /// ToInt, and non-numeric text throws.
        /// </summary>
        public static int OwnNodeToInt(this XmlNode node, int defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }
            return node.InnerText.ToInt();
        }

        public static string OwnNodeToString(this XmlNode node, string defaultValue)
        {
            if (node == null)
            {
                return defaultValue;
            }
            return node.InnerText;
        }

        public static int NodeToInt(this XmlNode node, string selector)
        {
            return node.NodeToInt(selector, 0);
        }

        /// <summary>
        /// A missing child gives defaultValue, but a child that exists with empty text gives 0, not
        /// the default, because ToInt handles empty text itself.
        /// </summary>
        public static int NodeToInt(this XmlNode node, string selector, int defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }
            return selectedNode.InnerText.ToInt();
        }

        public static string NodeToString(this XmlNode node, string selector)
        {
            return node.NodeToString(selector, string.Empty);
        }

        public static string NodeToString(this XmlNode node, string selector, string defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }
            return selectedNode.InnerText;
        }

        public static bool NodeToBool(this XmlNode node, string selector)
        {
            return node.NodeToBool(selector, false);
        }

        /// <summary>
        /// Same split as NodeToInt: a missing child gives defaultValue, while empty text gives
        /// false through ToBool.
        /// </summary>
        public static bool NodeToBool(this XmlNode node, string selector, bool defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }
            return selectedNode.InnerText.ToBool();
        }

        /// <summary>
        /// Returns the matched child's own ChildNodes, or an EmptyNodeList when no direct child
        /// matches, so callers get a list even when nothing is found.
        /// </summary>
        public static XmlNodeList NodeToChildren(this XmlNode node, string selector)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return new EmptyNodeList();
            }
            return selectedNode.ChildNodes;
        }

        /// <summary>
        /// Unlike the other readers, this passes selector to XmlNode.SelectNodes as a full XPath
        /// expression, so it can reach descendants; a null result is replaced by an EmptyNodeList.
        /// </summary>
        public static XmlNodeList SelectAllNodes(this XmlNode node, string selector)
        {
            XmlNodeList nodeList = node.SelectNodes(selector);
            if (nodeList == null)
            {
                return new EmptyNodeList();
            }
            return nodeList;
        }

        public static int AttributeToInt(this XmlNode node, string selector, string attribute)
        {
            return node.AttributeToInt(selector, attribute, 0);
        }

        /// <summary>
        /// Either of two lookups can fall back to defaultValue: no direct child named selector, or
        /// that child lacks the attribute. A present but empty attribute value gives 0 via ToInt.
        /// </summary>
        public static int AttributeToInt(this XmlNode node, string selector, string attribute, int defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }

            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToInt();
        }

        public static string AttributeToString(this XmlNode node, string selector, string attribute)
        {
            return node.AttributeToString(selector, attribute, string.Empty);
        }

        public static string AttributeToString(this XmlNode node, string selector, string attribute, string defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }

            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToString();
        }

        public static bool AttributeToBool(this XmlNode node, string selector, string attribute)
        {
            return node.AttributeToBool(selector, attribute, false);
        }

        public static bool AttributeToBool(this XmlNode node, string selector, string attribute, bool defaultValue)
        {
            XmlNode selectedNode = node.OptimSelectSingleNode(selector);
            if (selectedNode == null)
            {
                return defaultValue;
            }


            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToBool();
        }

        public static int OwnAttributeToInt(this XmlNode node, string attribute)
        {
            return node.OwnAttributeToInt(attribute, 0);
        }

        /// <summary>
        /// Reads the attribute from node itself rather than from a child; a null node or an absent
        /// attribute returns defaultValue, and an empty value gives 0.
        /// </summary>
        public static int OwnAttributeToInt(this XmlNode node, string attribute, int defaultValue)
        {
            XmlNode selectedNode = node;
            if (selectedNode == null)
            {
                return defaultValue;
            }

            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToInt();
        }

        public static string OwnAttributeToString(this XmlNode node, string attribute)
        {
            return node.OwnAttributeToString(attribute, string.Empty);
        }

        public static string OwnAttributeToString(this XmlNode node, string attribute, string defaultValue)
        {
            XmlNode selectedNode = node;
            if (selectedNode == null)
            {
                return defaultValue;
            }

            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToString();
        }

        public static bool OwnAttributeToBool(this XmlNode node, string attribute)
        {
            return node.OwnAttributeToBool(attribute, false);
        }

        /// <summary>
        /// Same fallbacks as OwnAttributeToInt, with the value converted through ToBool, so "1" or
        /// "True" give true.
        /// </summary>
        public static bool OwnAttributeToBool(this XmlNode node, string attribute, bool defaultValue)
        {
            XmlNode selectedNode = node;
            if (selectedNode == null)
            {
                return defaultValue;
            }


            XmlAttribute xmlAttribute = selectedNode.Attributes[attribute];
            if (xmlAttribute == null)
            {
                return defaultValue;
            }
            return xmlAttribute.Value.ToBool();
        }

        /// <summary>
        /// Replaces SelectSingleNode without XPath. It scans only direct children and returns the
        /// first whose Name equals selector ignoring case, so "Card" matches a card element, but a
        /// path like "a/b" matches nothing. Null means no match.
        /// </summary>
        static XmlNode OptimSelectSingleNode(this XmlNode node, string selector)
        {
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].Name.Equals(selector, StringComparison.OrdinalIgnoreCase))
                {
                    return node.ChildNodes[i];
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// An XmlNodeList with no items, returned where a lookup finds nothing: Count is 0, Item gives
    /// null for any index, and enumeration ends immediately.
    /// </summary>
    public class EmptyNodeList : XmlNodeList
    {
        public EmptyNodeList() { }

        public override XmlNode Item(int index)
        {
            return null;
        }

        public override IEnumerator GetEnumerator()
        {
            return new EmptyNodeListEnumerator();
        }

        public override int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// MoveNext always reports no element, so Current is never valid and throws
        /// InvalidOperationException if read.
        /// </summary>
        public class EmptyNodeListEnumerator : IEnumerator
        {
            public bool MoveNext()
            {
                return false;
            }

            public void Reset()
            {
            }

            public object Current
            {
                get { throw new InvalidOperationException(); }
            }
        }
    }
}
