// Stands in for Unity's uGUI (UnityEngine.UI: Image, Slider, GraphicRaycaster) and the Canvas and CanvasGroup components.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Sprite : Object
	{
		// host: a sprite asset named name
		public Sprite(string name) { this.name = name; }
	}
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Slider : MonoBehaviour
	{
		[SerializeField] float m_Value;
		public float value { get { return m_Value; } set { m_Value = System.Math.Clamp(value, 0f, 1f); } }
	}

	public class GraphicRaycaster : MonoBehaviour
	{
		public virtual int sortOrderPriority { get { return int.MinValue; } }
	}
}
