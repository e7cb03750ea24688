/*
 * Checks the race as a whole: the tube each track level builds, the place reported at two
 * throttles, and the lap counter fed a track's centre points by hand. Races advance through
 * Engine.Frame in 0.02 s frames, as the example host does.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.TrackData;
using UnityEngine;
using Xunit;

// The race runs on the engine stand-in's shared frame and input, so its tests stay in this one
// class, which xunit runs one test at a time.
public class RaceTests {
	[Fact]
	public void TrackSelectorBuildsEachLevelsTube() {
		foreach (int level in new[] { 0, 1, 2 }) {
			Track track = new TrackSelector().BuildTrack(level);
			Vector3[] centres = track.InterpolatedPositions();
			Vector3[] tangents = track.InterpolatedTangents();
			// Each pair of neighbouring initial points adds 31 centres after the first, and the
			// loop closes, so the last centre equals the first.
			Assert.Equal((track.initialPositionTangents.Count - 1) * 31 + 1, centres.Length);
			Assert.Equal(centres[0], centres[centres.Length - 1]);
			Assert.Equal(centres.Length * 32, track.mesh.vertices.Length);
			// Each of the (centres - 1) by 31 quads between rings of 32 vertices gives two
			// triangles of three indices.
			Assert.Equal((centres.Length - 1) * 31 * 2 * 3, track.mesh.triangles.Length);
			for (int i = 0; i < centres.Length; i++) {
				Assert.Equal(1, tangents[i].magnitude, 0.001);
				for (int j = 0; j < 32; j++) {
					Vector3 spoke = track.mesh.vertices[i * 32 + j] - centres[i];
					Assert.Equal(0.5, spoke.magnitude, 0.001);
					Assert.Equal(0, Vector3.Dot(spoke, tangents[i]), 0.001);
				}
			}
		}
		// 125 centres means 5 initial points by the count above: (125 - 1) / 31 = 4 segments.
		Assert.Equal(125, new TrackSelector().BuildTrack(0).interpolatedCenters.Length);
	}

	static string Race(float throttle) {
		Input.SetAxis("Vertical", throttle);
		RaceScript race = new GameObject("Race").AddComponent<RaceScript>();
		race.laps = 2;
		Engine.Frame(0.02f);
		Vector3[] centres = race.trackMechanics.player.track.InterpolatedPositions();
		// Each frame every ship, the player included, must stay within 0.5, the tube's radius, of
		// its nearest centre.
		for (int frame = 0; frame < 10000 && !race.trackMechanics.playerLapCounter.isFinished; frame++) {
			Engine.Frame(0.02f);
			foreach (Ship ship in race.trackMechanics.ships.Append(race.trackMechanics.player)) {
				Vector3 fromCentreLine = ship.transform.position - centres.OrderBy(c => (ship.transform.position - c).magnitude).First();
				Assert.True(fromCentreLine.magnitude < 0.5f);
			}
		}
		Assert.Equal(2, race.trackMechanics.playerLapCounter.lap);
		return TrackMechanics.positionString;
	}

	[Fact]
	public void RaceReportsThePlayersPlace() {
		// Rivals fly at 1.5, 2 and 2.5; the player's top speed 3 at throttle 1 wins, while 0.3
		// gives 0.9, slower than all.
		Assert.Equal("first", Race(1));
		Assert.Equal("fourth", Race(0.3f));
	}

	[Fact]
	public void LapCounterCountsOnlyWholeLapsInOrder() {
		Track track = new TrackSelector().BuildTrack(0);
		Vector3[] centres = track.InterpolatedPositions();
		LapCounter Counter() {
			return new LapCounter(centres, track.InterpolatedTangents(), 2);
		}
		// Backwards round the loop, or forwards with part of it skipped, counts nothing.
		Assert.DoesNotContain(true, centres.Reverse().Select(Counter().Update).ToArray());
		Assert.DoesNotContain(true, centres.Take(40).Concat(centres.Skip(90)).Select(Counter().Update).ToArray());
		// Each whole lap counts once, on its last point, and nothing counts after the last lap.
		LapCounter counter = Counter();
		for (int lap = 1; lap <= 2; lap++) {
			// Each point sits exactly on its own plane, a dot of 0, which is not below zero, so
			// nextPoint advances every step and the lap completes on the last point, index
			// centres.Length - 2 here.
			bool[] completed = centres.Skip(1).Select(counter.Update).ToArray();
			Assert.Equal(centres.Length - 2, System.Array.IndexOf(completed, true));
			Assert.Equal(1, completed.Count(c => c));
			Assert.Equal(lap, counter.lap);
		}
		Assert.True(counter.isFinished);
		Assert.DoesNotContain(true, centres.Skip(1).Select(counter.Update).ToArray());
	}
}
