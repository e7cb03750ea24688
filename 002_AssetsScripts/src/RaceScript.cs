using UnityEngine;
using Assets.Scripts.TrackData;

namespace Assets.Scripts {
	/// <summary>
	/// The race's start: builds the track, puts the player and three rivals on it and reports the
	/// player's place at each of the player's laps.
	/// </summary>
	public class RaceScript : MonoBehaviour {
		public int trackIndex = 0;
		public int laps = 3;
		public float[] rivalSpeeds = { 1.5f, 2f, 2.5f };
		public TrackMechanics trackMechanics = new TrackMechanics ();

		void Start () {
			Track track = new TrackSelector ().BuildTrack (trackIndex);
			gameObject.AddComponent<MeshFilter> ().mesh = track.mesh;
			Vector3[] positions = track.InterpolatedPositions ();
			Vector3[] tangents = track.InterpolatedTangents ();
			trackMechanics.player = new GameObject ("Player").AddComponent<FlyPlayerScript> ();
			trackMechanics.player.track = track;
			trackMechanics.playerLapCounter = new LapCounter (positions, tangents, laps);
			for (int i = 0; i < rivalSpeeds.Length; i++) {
				Ship ship = new GameObject ("Rival " + (i + 1)).AddComponent<Ship> ();
				ship.track = track;
				ship.speed = rivalSpeeds [i];
				trackMechanics.ships.Add (ship);
				trackMechanics.shipLapCounters.Add (new LapCounter (positions, tangents, laps));
			}
		}

		void Update () {
			string place = trackMechanics.Update ();
			if (place != null) {
				Debug.Log ("Lap " + trackMechanics.playerLapCounter.lap + " of " + laps + ": " + place);
			}
		}
	}
}
