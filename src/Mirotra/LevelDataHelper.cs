using System;
using System.Collections.Generic;

namespace Mirotra
{
    [Serializable]
    public class LevelData
    {
        public string levelName;
        public bool unlocked;
        public int ObjectivesCount { get; set; }
        public int CompletedObjectivesCount { get; set; }
    }

    /// <summary>
    /// The save file: every level's progress and the level to continue from.
    /// </summary>
    [Serializable]
    public class LevelSave
    {
        public List<LevelData> levels = new List<LevelData>();
        public string checkpoint = "";
    }

    /// <summary>
    /// The saved level progress.
    /// </summary>
    public static class LevelDataHelper
    {
        private const string SavePath = "levels.xml";

        private static LevelSave _save;

        /// <summary>
        /// Read once from the saves folder; an empty save when there is none.
        /// </summary>
        private static LevelSave Progress
        {
            get
            {
                if (_save == null)
                {
                    _save = XMLHelper.LoadFromPath<LevelSave>(SavePath) ?? new LevelSave();
                }
                return _save;
            }
        }

        /// <summary>
        /// That level's entry; a locked one is added when the save has none.
        /// </summary>
        public static LevelData GetLevelDataByName(string levelName)
        {
            var data = Progress.levels.Find(x => x.levelName == levelName);
            if (data == null)
            {
                data = new LevelData { levelName = levelName };
                Progress.levels.Add(data);
            }
            return data;
        }

        /// <summary>
        /// The level name to continue from; "" when none is saved.
        /// </summary>
        public static string GetCheckpoint() => Progress.checkpoint ?? "";
    }
}
