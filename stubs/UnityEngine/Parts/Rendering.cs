// Stands in for Unity's drawing components: Camera (projection only), Renderer, MeshRenderer, Material, ParticleSystem; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;

		// view-space x, y of a point at depth z that lands on the screen's edge (normalised -1..1 -> 1)
		Vector3 Half(float z)
		{
			float aspect = (float)Screen.width / Screen.height;
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector3(h * aspect, h, 1f);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var r = transform.rotation;
			var v = new Quaternion(-r.x, -r.y, -r.z, r.w) * (position - transform.position);
			var h = Half(v.z);
			return new Vector3((v.x / h.x * 0.5f + 0.5f) * Screen.width, (v.y / h.y * 0.5f + 0.5f) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var h = Half(position.z);
			var v = new Vector3((position.x / Screen.width * 2f - 1f) * h.x, (position.y / Screen.height * 2f - 1f) * h.y, position.z);
			return transform.position + transform.rotation * v;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		internal Renderer owner;
	}

	public class Renderer : Behaviour
	{
		Material mat;

		// like Unity, the first use gives this renderer its own copy (clones do not share it)
		public Material material
		{
			get
			{
				if (mat == null || !ReferenceEquals(mat.owner, this)) mat = new Material { name = mat == null ? "Material" : mat.name, color = mat == null ? Color.white : mat.color, owner = this };
				return mat;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		bool played;

		public void Play() { played = true; }
		public bool isPlaying { get { return played; } }
	}
}
