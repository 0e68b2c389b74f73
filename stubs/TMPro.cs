// Stand-in for TextMesh Pro (namespace TMPro): the UI text component. Headless: the text, color and
// spacing are kept, nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		/// <summary>The text as set, rich-text tags included.</summary>
		public string text = "";

		public float characterSpacing;

		/// <summary>The alpha of color.</summary>
		public float alpha {
			get { return color.a; }
			set { Color c = color; color = new Color(c.r, c.g, c.b, value); }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
