// Stands in for TextMesh Pro's UI text (TMPro.TextMeshProUGUI) and its VertexGradient.
using UnityEngine;

namespace TMPro
{
	public struct VertexGradient
	{
		public Color topLeft, topRight, bottomLeft, bottomRight;

		public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
		{
			this.topLeft = topLeft; this.topRight = topRight; this.bottomLeft = bottomLeft; this.bottomRight = bottomRight;
		}
	}

	/// <summary>
	/// A bare MonoBehaviour here; TMP's class derives from TMP_Text, a Graphic.
	/// </summary>
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text = "";
		public float fontSize = 36f;
		public Color color = Color.white;
		public VertexGradient colorGradient;
	}
}
