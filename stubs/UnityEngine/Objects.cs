// A stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with Instantiate and Destroy as Unity does them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_bDestroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		internal virtual bool IsAlive { get { return !m_bDestroyed; } }

		/// <summary>
		/// Copies a GameObject with its children and their components. Public fields are copied,
		/// and a reference into the copied hierarchy is pointed at its copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(source, copies);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;

			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
					{
						// Only public, non-readonly fields are copied in this stub; Unity also
						// copies private fields marked SerializeField.
						foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
						{
							if (field.IsInitOnly) continue;
							object value = field.GetValue(pair.Key);
							Object reference = value as Object;
							if ((object)reference != null && copies.ContainsKey(reference)) value = copies[reference];
							field.SetValue(pair.Value, value);
						}
					}
				}
			}
			return original is GameObject ? copy : copies[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component component in source.m_Components)
			{
				if (component is Transform) continue;
				copies[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
			}
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, copies);
				childCopy.transform.m_Parent = copy.transform;
				copy.transform.m_Children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Removes a GameObject and its children at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			// A Component passed here throws an InvalidCastException in this stub, unlike Unity,
			// which destroys just that component.
			Engine.s_PendingDestroy.Add((GameObject)obj);
		}

		/// <summary>Every running, live component of type T.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject gameObject in Engine.s_Objects)
			{
				if (gameObject.m_bPrefab) continue;
				foreach (Component component in gameObject.m_Components)
				{
					if (component is T) found.Add((T)component);
				}
			}
			return found.ToArray();
		}

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || !a.IsAlive;
			bool bNull = (object)b == null || !b.IsAlive;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_bPrefab;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Add(new Transform());
			Engine.s_Objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }

		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		internal Component Add(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
			return component;
		}

		/// <summary>The first component that is a T, derived types included.</summary>
		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in m_Components)
			{
				if (component is T) return (T)component;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		internal override bool IsAlive { get { return (object)m_GameObject != null && m_GameObject.IsAlive; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted;
	}

	/// <summary>
	/// Position, rotation and scale, local to the parent. World values are worked out through the
	/// parents.
	/// </summary>
	public sealed class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if ((object)m_Parent != null) m_Parent.m_Children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
		}

		static float Divide(float value, float scale) { return scale == 0f ? 0f : value / scale; }
	}
}
