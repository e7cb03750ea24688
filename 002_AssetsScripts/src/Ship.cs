using UnityEngine;
using System.Linq;
using Control3D;
using Assets.Scripts.TrackData;

namespace Assets.Scripts {
	/// <summary>
	/// A rival that flies the track's centre line at its speed, held to it by a PathGuidance. It
	/// keeps its own velocity at unit mass.
	/// </summary>
	public class Ship : MonoBehaviour {
		public Track track;
		public float speed = 2;
		public Vector3 velocity;
		PathGuidance guidance = new PathGuidance ();

		void Start () {
			// PathGuidance wraps from its last point to its first by itself, so the loop's repeated
			// end point is left off: a segment of zero length gives NaN.
			int count = track.interpolatedCenters.Length - 1;
			guidance.pathPositions = track.InterpolatedPositions ().Take (count).ToArray ();
			guidance.pathTangents = track.InterpolatedTangents ().Take (count).ToArray ();
			transform.position = guidance.pathPositions [0];
		}

		protected virtual float Speed () {
			return speed;
		}

		void Update () {
			Vector3 force = guidance.Update (transform.position, velocity, Speed (), Time.deltaTime);
			velocity += force * Time.deltaTime;
			transform.position += velocity * Time.deltaTime;
		}
	}
}
