// Stand-in for TextMeshPro (old API, namespace TMPro): text components hold their text, colour and layout values; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public enum TextContainerAnchors { Middle, BottomLeft, BottomRight }

	public struct TextContainer
	{
		public float width, height;
		public Vector4 margins;
		public TextContainerAnchors anchorPosition;
	}

	public struct Extents { public Vector2 min, max; }
	public struct TMP_LineInfo { public int characterCount; public float lineLength; public Extents lineExtents; }

	public class TMP_TextInfo
	{
		public int lineCount;
		public TMP_LineInfo[] lineInfo;
	}

	public class TextMeshPro : MonoBehaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public void SetText(string format, float arg0) { text = format.Replace("{0}", arg0.ToString()); }
		public TextContainer textContainer;
		public void ForceMeshUpdate() { }
		/// <summary>
		/// Unlike TextMeshPro, which measures glyphs and wraps text, this stub splits only on
		/// newlines, at a fixed 0.18 per character and 0.36 per line.
		/// </summary>
		public TMP_TextInfo textInfo
		{
			get
			{
				var lines = (text ?? "").Split('\n');
				var info = new TMP_TextInfo { lineCount = lines.Length, lineInfo = new TMP_LineInfo[lines.Length] };
				const float w = 0.18f, h = 0.36f;
				for (int i = 0; i < lines.Length; i++)
					info.lineInfo[i] = new TMP_LineInfo { characterCount = lines[i].Length, lineLength = lines[i].Length * w, lineExtents = new Extents { min = new Vector2(0, -h), max = new Vector2(lines[i].Length * w, 0) } };
				return info;
			}
		}
	}

	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
