using UnityEngine;

namespace Assets.Scripts {
	/// <summary>
	/// Counts one ship's laps round a track's centre line, whose last point repeats its first.
	/// </summary>
	public class LapCounter {
		public Vector3[] positions;
		public Vector3[] tangents;
		public int laps;
		public int lap = 0;
		public bool isFinished = false;
		// The ship starts on point 0, so the first plane to pass is point 1's.
		int nextPoint = 1;

		public LapCounter (Vector3[] positions, Vector3[] tangents, int laps) {
			this.positions = positions;
			this.tangents = tangents;
			this.laps = laps;
		}

		/// <summary>
		/// Returns true on the frame a lap is completed: when the position has passed each centre
		/// point's plane, its tangent as normal, in order round the loop. Once the laps are done
		/// it returns false.
		/// </summary>
		public bool Update (Vector3 position) {
			if (isFinished || Vector3.Dot (position - positions [nextPoint], tangents [nextPoint]) < 0) {
				return false;
			}
			nextPoint++;
			if (nextPoint < positions.Length) {
				return false;
			}
			nextPoint = 1;
			lap++;
			isFinished = lap >= laps;
			return true;
		}
	}
}
