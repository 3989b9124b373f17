/*
 * On load, sets a 60 fps target and, on mobile screens above 200 dpi taller than 1280 pixels,
 * scales both dimensions by about 0.707, halving the pixel count.
 */
using UnityEngine;
using Shell;

namespace Mirotra {

	public static class MirotraSetup {

		[RuntimeInitializeOnLoadMethod]
		static void Setup() {

			Debug.Log("<b>Mirotra Setup</b>");

			const float maxResolution = 1280;

			Application.targetFrameRate = 60;

			while (Application.isMobilePlatform) {
				float dpi = Screen.dpi;
				if (dpi <= 0) break;

				Resolution resolution = Screen.currentResolution;
				if (dpi > 200 && resolution.height > maxResolution) {
					Screen.SetResolution((int)(resolution.width * .707107f), (int)(resolution.height * .707107f), Screen.fullScreen);
				}

				break;
			}
		}
	}

}
