using System;
using System.Collections.Generic;

namespace Ixrario {

	// The chest states, named as the server's chest data spells them.
	public enum chestStates { empty, inactive, counting, ready, active, opened }

	/// <summary>
	/// A chest as title data "settings" describes it: its timer (duration in hours), the price to open it early and
	/// its prizes; state and timeStarted follow the player's chest.
	/// </summary>
	[Serializable]
	public class chest {
		public string idChest;
		public string title;
		public string description;
		public string mode;
		public chestStates state;
		public int duration;
		public int price;
		public string priceCurrency;
		public string timeStarted;
		public List<string> prizeType = new List<string>();
		public List<string> prizeAmount = new List<string>();
	}
}
