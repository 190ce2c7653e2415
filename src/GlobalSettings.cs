/*
 * Extends the framework Global with the player's sound and name settings, both kept in
 * PlayerPrefs. Mute is stored as 1 or 0, and each change is saved and passed to the framework
 * audio settings. Awake copies the stored value there at startup. SavedName falls back to
 * localized text when no name is stored.
 */
using System.Text;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;

/// <summary>
/// Global oyun ayarlarını yönetir.
/// </summary>
public class GlobalSettings : Skill.Framework.Global
{

    #region Fields

    const string MUTEKEY = "MUTE";

    /// <summary>
    /// Oyuncu adı
    /// </summary>
    const string NameId = "SAVEDNAME";

    #endregion

    #region Properties

    public static GlobalSettings MyInstance
    {
        get
        {
            // Cast of the shared Global instance, so it only works when the scene's Global is a
            // GlobalSettings.
            return (GlobalSettings)Global.Instance;
        }
    }





    /// <summary>
    /// Mute Edilmişse true. Ses kapatılmışsa true
    /// </summary>
    public bool Mute
    {
        get
        {
            if (PlayerPrefs.HasKey(MUTEKEY))
            {
                // Any stored value above zero means muted; if the key is missing, sound stays on.
                return PlayerPrefs.GetInt(MUTEKEY) > 0;
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetInt(MUTEKEY, value ? 1 : 0);
            PlayerPrefs.Save();
            // Saving first and then setting the framework flag keeps the stored value and the live
            // audio state the same.
            Skill.Framework.Settings.Audio.Mute = value;
        }
    }




    /// <summary>
    /// Kullanıcı adı
    /// </summary>
    public string SavedName
    {
        get
        {
            if (PlayerPrefs.HasKey(NameId))
                return PlayerPrefs.GetString(NameId);
            else
                return Localization.Instance.GetText("User", 0);
        }
        set
        {
            // Null is stored as an empty string, and after that the localized default is no longer
            // used.
            if (value == null)
                value = string.Empty;
            PlayerPrefs.SetString(NameId, value);
            PlayerPrefs.Save();
        }
    }


    public bool IsQuiting { get; set; }

    #endregion


    protected override void Awake()
    {
        base.Awake();
        Skill.Framework.Settings.Audio.Mute = Mute;
    }
}
