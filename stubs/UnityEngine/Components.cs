// A stand-in for the Unity engine: the built-in components that the scripts use (bodies,
// colliders, renderers, particles, animator, audio, camera) and GUI labels. Nothing is drawn or
// heard; each keeps what the scripts set, for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1f;
		public bool isKinematic;
	}

	public class Collider2D : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector2 offset;

		/// <summary>The body that moves this collider: its own GameObject's or a parent's.</summary>
		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
					if ((object)body != null) return body;
				}
				return null;
			}
		}

		internal Vector2 worldCenter { get { return transform.position + Vector3.Scale(transform.lossyScale, offset); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		/// <summary>Half the box's width and height in world space; boxes stay axis-aligned.</summary>
		internal Vector2 worldHalfSize
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Vector2(Mathf.Abs(scale.x) * size.x, Mathf.Abs(scale.y) * size.y) * 0.5f;
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		readonly Renderer m_Renderer = new Renderer();

		/// <summary>The particles' own renderer, apart from the GameObject's sprite.</summary>
		public new Renderer renderer { get { return m_Renderer; } }

		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class Animator : Component
	{
		readonly List<string> m_Triggers = new List<string>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

		/// <summary>Every trigger set so far, in order, for the host to read.</summary>
		public IList<string> triggers { get { return m_Triggers; } }

		public void SetTrigger(string name) { m_Triggers.Add(name); }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool value; return m_Bools.TryGetValue(name, out value) && value; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>An orthographic camera looking down -z from its transform.</summary>
	public class Camera : Component
	{
		public float orthographicSize = 5f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>(0, 0) is the bottom-left of the view and (1, 1) its top-right.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 fromCamera = position - transform.position;
			return new Vector3(fromCamera.x / (2f * orthographicSize * aspect) + 0.5f, fromCamera.y / (2f * orthographicSize) + 0.5f, fromCamera.z);
		}
	}

	public static class GUI
	{
		static readonly List<KeyValuePair<Rect, string>> s_Labels = new List<KeyValuePair<Rect, string>>();

		public static int depth;

		/// <summary>The labels drawn in the current frame's OnGUI, for the host to read.</summary>
		public static IList<KeyValuePair<Rect, string>> labels { get { return s_Labels; } }

		public static void Label(Rect position, string text) { s_Labels.Add(new KeyValuePair<Rect, string>(position, text)); }
	}
}
