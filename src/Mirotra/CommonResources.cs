using UnityEngine;
using Shell;

namespace Mirotra {
	/// <summary>
	/// Contains references to common resources that may vary between debug/develop and release mode.
	/// </summary>
	public class CommonResources : RuntimeConfigurableSingleton<CommonResources> {
		
		#region TileNopNoise
		/// <summary>
		/// Set per build mode through the runtime-configurable singleton.
		/// </summary>
		public GameEvent CameraNopNoiseEvent;

		protected override void OnInstanceLoad() {

		}
		#endregion
	}
}
