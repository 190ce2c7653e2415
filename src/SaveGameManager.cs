using UnityEngine;
using Skill.Framework.IO;

/// <summary>
/// Holds the saved progress, read from the player prefs on first use.
/// </summary>
public static class SaveGameManager
{
    const string Key = "SaveGame";

    static SaveGame _SaveData;

    /// <summary>
    /// The saved progress; a new one when nothing was saved.
    /// </summary>
    public static SaveGame SaveData
    {
        get
        {
            if (_SaveData == null)
            {
                var data = new SaveGame();
                if (PlayerPrefs.HasKey(Key))
                    PCSaveGame.LoadXmlFromPlayerPrefs(data, Key, null);
                _SaveData = data;
            }
            return _SaveData;
        }
    }

    /// <summary>
    /// Writes the progress to the player prefs when it changed, and saves the prefs.
    /// </summary>
    public static void SaveGame()
    {
        if (SaveData.IsDirty)
        {
            PCSaveGame.SaveXmlToPlayerPrefs(SaveData, Key, null);
            SaveData.SetAsClean();
        }
        PlayerPrefs.Save();
    }
}
