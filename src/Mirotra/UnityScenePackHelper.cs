/*
 * Holds the scene packs loaded from the Resources "Packs" folder at startup, sorted by Order, and
 * answers lookups over the packs and their levels. Init also stamps each level with its pack, its
 * index in that pack and a 1-based scene number that counts across all packs in sorted order.
 * Every other method reads _packs, so they depend on Init having run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirotra
{
    public static class UnityScenePackHelper
    {
        private static UnityScenePack[] _packs;

        [RuntimeInitializeOnLoadMethod]
        static void Init()
        {
            _packs = Resources.LoadAll<UnityScenePack>("Packs");

            var list = _packs.ToList();
            // List.Sort is not stable, so packs with equal Order may end up in either order.
            list.Sort(PackageComparator);
            _packs = list.ToArray();

            // Numbers carry on across packs: with packs of 3 and 2 levels, the second pack's
            // levels get 4 and 5.
            var sceneNumber = 1;
            for (var packIndex = 0; packIndex < _packs.Length; packIndex++)
            {
                var item = _packs[packIndex];

                var levels = item.Levels;
                for (var sceneIndex = 0; sceneIndex < levels.Length; sceneIndex++)
                {
                    levels[sceneIndex].Pack       = item;
                    levels[sceneIndex].PackIndex  = sceneIndex;
                    levels[sceneIndex].SceneNumber = sceneNumber++;
                }
            }
        }

        public static UnityScenePack GetAt(int index) => _packs[index];

        public static bool GetNext(UnityScenePack current, out UnityScenePack next)
        {
            var index = _packs.IndexOf(current);
            next = null;
            // False both for a pack not in the list and for the last pack.
            if (index < 0 || index + 1 >= _packs.Length)
            {
                return false;
            }

            next = _packs[index + 1];
            return true;
        }

        public static int GetIndex(UnityScenePack pack) => _packs.IndexOf(pack);

        /// <summary>
        /// With duplicate level names, the first pack in sorted order wins; GetScene below does the
        /// same.
        /// </summary>
        public static UnityScenePack FindPack(string sceneName) => _packs.FirstOrDefault(x => x.Levels.Any(y => y.Name == sceneName));

        public static UnityScene FindCurrentScene()
        {
            var sceneName = SceneManager.GetActiveScene().name;
            return GetScene(sceneName);
        }

        public static UnityScene GetScene(string sceneName) => _packs.Select(x => x.Levels).SelectMany(x => x).Where(x => x.Name == sceneName).FirstOrDefault();

        public static IEnumerable<UnityScenePack> ListPackages() => _packs;

        public static int GetLevelsGlobalIndex(string sceneName)
        {
            var item = GetScene(sceneName);
            // -1 when no level has this name, otherwise the 1-based number given by Init.
            return item == null ? -1 : item.SceneNumber;
        }

        private static int PackageComparator(UnityScenePack a, UnityScenePack b) => a.Order.CompareTo(b.Order);
    }
}
