// A stand-in for the Unity engine's objects, which these machines lack: a GameObject holds its
// components, and each MonoBehaviour added to one joins the frames that Engine.Frame runs.
using System.Collections.Generic;

namespace UnityEngine {
	public class GameObject {
		public string name;
		public Transform transform = new Transform();
		List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) {
				Engine.behaviours.Add(behaviour);
			}
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return null;
		}
	}

	public class Component {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}
	}

	public class Transform {
		public Vector3 position;
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}
}
