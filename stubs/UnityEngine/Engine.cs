// A stand-in for the Unity engine's frame loop, clock, input and console, which these machines
// lack. The host (the example, or a test) sets the input axes and calls Frame once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		/// <summary>
		/// Calls Start on each behaviour not yet started, those that a Start adds included, then
		/// Update on every started behaviour, with Time.deltaTime set.
		/// </summary>
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			for (int i = 0; i < behaviours.Count; i++) {
				if (!behaviours[i].started) {
					behaviours[i].started = true;
					Call(behaviours[i], "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
				Call(behaviour, "Update");
			}
		}

		// The engine finds these methods by name, private ones and those of base classes too.
		static void Call(MonoBehaviour behaviour, string methodName) {
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null) {
					method.Invoke(behaviour, null);
					return;
				}
			}
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Input {
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// Set by the host in place of a player's controller.
		/// </summary>
		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		public static float GetAxis(string axisName) {
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}
}
