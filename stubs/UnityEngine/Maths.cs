// A stand-in for the Unity engine's maths, which these machines lack: only the members the
// project calls, with the engine's units (angles in degrees).
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		/// <summary>
		/// Scales this vector to length 1; a zero-length vector stays at zero.
		/// </summary>
		public void Normalize() {
			float length = magnitude;
			if (length > 0) {
				this = this / length;
			}
		}

		public Vector3 normalized {
			get {
				Vector3 copy = this;
				copy.Normalize();
				return copy;
			}
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		/// <summary>
		/// The angle between the two in degrees, 0 to 180; 0 where either has zero length.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to) {
			float lengths = from.magnitude * to.magnitude;
			if (lengths == 0) {
				return 0;
			}
			double cosine = Math.Clamp(Dot(from, to) / lengths, -1.0, 1.0);
			return (float)(Math.Acos(cosine) * 180.0 / Math.PI);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a) {
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return a * d;
		}

		public static Vector3 operator /(Vector3 a, float d) {
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion Inverse(Quaternion q) {
			float lengthSquared = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion { x = -q.x / lengthSquared, y = -q.y / lengthSquared, z = -q.z / lengthSquared, w = q.w / lengthSquared };
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion {
				x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
			};
		}

		/// <summary>
		/// The rotation as an angle in degrees, 0 to 360, about a unit axis; with no rotation the
		/// axis is the x axis.
		/// </summary>
		public void ToAngleAxis(out float angle, out Vector3 axis) {
			float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
			double halfAngle = Math.Acos(Math.Clamp(w / length, -1.0, 1.0));
			angle = (float)(2.0 * halfAngle * 180.0 / Math.PI);
			axis = new Vector3(x, y, z);
			if (axis.magnitude == 0) {
				axis = new Vector3(1, 0, 0);
			}
			axis.Normalize();
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
	}
}
