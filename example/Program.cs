// Plays the engine's part for the race: makes the race's object, sets the throttle and runs
// frames of 0.02 s until the player's laps are done or five minutes of game time have passed.
// Usage: dotnet run --project example -- [trackIndex] [throttle]
using System;
using System.Globalization;
using UnityEngine;
using Assets.Scripts;

class Program {
	static void Main (string[] args) {
		int trackIndex = args.Length > 0 ? int.Parse (args [0]) : 0;
		float throttle = args.Length > 1 ? float.Parse (args [1], CultureInfo.InvariantCulture) : 1;
		Input.SetAxis ("Vertical", throttle);
		GameObject race = new GameObject ("Race");
		RaceScript raceScript = race.AddComponent<RaceScript> ();
		raceScript.trackIndex = trackIndex;
		Engine.Frame (0.02f);
		Mesh mesh = race.GetComponent<MeshFilter> ().mesh;
		Console.WriteLine ("Track " + trackIndex + ": " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles");
		for (int frame = 1; frame < 5 * 60 * 50 && !raceScript.trackMechanics.playerLapCounter.isFinished; frame++) {
			Engine.Frame (0.02f);
		}
	}
}
