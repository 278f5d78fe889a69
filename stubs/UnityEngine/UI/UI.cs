// Stand-in for Unity's UI package: text and image components hold their values; nothing is drawn.
using System;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;

		string Plain { get { return System.Text.RegularExpressions.Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty); } }

		/// <summary>Estimated: half the font size a character on the longest line.</summary>
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Plain.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}

		/// <summary>Estimated: 1.15 times the font size a line.</summary>
		public float preferredHeight { get { return Plain.Split('\n').Length * fontSize * 1.15f; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}
}
