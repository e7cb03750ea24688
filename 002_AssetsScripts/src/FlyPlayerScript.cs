using UnityEngine;

namespace Assets.Scripts {
	/// <summary>
	/// The player's ship: it flies like a rival, at its top speed times the throttle.
	/// </summary>
	public class FlyPlayerScript : Ship {
		public float topSpeed = 3;

		protected override float Speed () {
			return topSpeed * Input.GetAxis ("Vertical");
		}
	}
}
