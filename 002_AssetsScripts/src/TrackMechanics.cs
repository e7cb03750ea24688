/*
 * Advances lap counters for the ships and the player, and when the player's counter reports a
 * change, places the player behind every finished ship and returns that place as a word.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Geometry;
using Assets.Scripts.TrackData;

namespace Assets.Scripts {
	public class TrackMechanics {
		public FlyPlayerScript player;
		public List<Ship> ships = new List<Ship>();
		public List<LapCounter> shipLapCounters = new List<LapCounter>();
		public LapCounter playerLapCounter;
		public static string positionString;

		public string Update () {
			for (int i = 0; i < ships.Count; i++) {
				// Counters are matched to ships by index, so both lists must keep the same length
				// and order.
				shipLapCounters [i].Update (ships [i].transform.position);
			}
			bool playerHasUpdate = playerLapCounter.Update (player.transform.position);
			if (playerHasUpdate) {
				int finishedShips = 0;
				for (int i = 0; i < ships.Count; i++) {
					if (shipLapCounters [i].isFinished) {
						finishedShips ++;
					}
				}
				// Two finished ships give position 3, read as "third"; the four words cover at
				// most three finished ships.
				int position = finishedShips + 1;
				string[] posStrings = new string[4];
				posStrings [0] = "first";
				posStrings [1] = "second";
				posStrings [2] = "third";
				posStrings [3] = "fourth";
				positionString = posStrings [position - 1];
				return posStrings [position - 1];
			} else {
				return null;
			}
		}
	}
}
