/*
 * Static console commands registered through CUDLR.Command attributes: loading scenes, setting
 * resolution, unlocking levels and restarting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirotra {
	public class DefaultFunctions {

		[CUDLR.Command("levels load", "load levels in args (by name only)")]
		public static void LevelsLoad(string[] args) {

			if(args.Length <= 0) {
				CUDLR.Console.Log("you must pass at leats one level name");
				return;
			}

			// The first name replaces the open scenes, and each later name is added asynchronously
			// on top, so "levels load A B" ends with both A and B loaded.
			SceneManager.LoadScene(args[0]);

			for(int i = 1; i < args.Length; i++) {
				SceneManager.LoadSceneAsync(args[i], LoadSceneMode.Additive);
			}
		}

		[CUDLR.Command("screen setResolution", "set screen resolution")]
		public static void ScreenSetResolution(string[] args) {

			if(args.Length != 3) {
				CUDLR.Console.Log("expected : screen setResolution <Width> <Height> <isFullscreen>");
				return;
			}

			// int.Parse throws on non-numeric text; any nonzero third value means fullscreen, so
			// "1920 1080 1" goes fullscreen.
			Screen.SetResolution(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]) != 0);
		}

		[CUDLR.Command("gameplay unlockall", "unlock all levels in the game")]
		public static void GameplayUnlockAllLevels() {

			foreach (UnityScenePack pack in UnityScenePackHelper.ListPackages()) {
				foreach (UnityScene level in pack.Levels) {
					LevelData levelData = LevelDataHelper.GetLevelDataByName(level.Name);
					levelData.unlocked = true;
				}
			}
		}

		[CUDLR.Command("gameplay reload", "reloads current level")]
		public static void GameplayReloadLevel() {

			Transition.Reload();
		}

		[CUDLR.Command("gameplay frombegin", "loads the intro level")]
		public static void GameplayFromBegin() {

			// The file name of the build index 0 scene path, without its extension, is the scene
			// name passed to Transition.
			Transition.ChangeTo(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(0)));
		}
	}
}
