/*
 * Keeps a text label showing the localized word "Level" with the saved level number on a second
 * line. It checks the save at most every half second and rewrites the text only when the number
 * has changed.
 */
using Skill.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;


public class LevelText : MonoBehaviour
{
    private Text _Text;
    private Int32 _Level;
    private TimeWatch _Interval;
    private void Start()
    {
        // -1 makes the first check write the text, unless the saved level is itself -1.
        _Level = -1;
        _Text = GetComponent<Text>();
    }

    private void Update()
    {
        if (_Interval.IsOver)
        {
            int l = SaveGameManager.SaveData.Level;
            if (_Level != l)
            {
                _Level = l;
                if (Localization.Instance.DefaultLanguage == 0)
                {
                    _Text.text = string.Format("{0}\n{1}", Localization.Instance.GetText("Level"), Skill.Framework.Text.Persian.Convert(_Level));
                }
                else
                {
                    _Text.text = string.Format("{0}\n{1}", Localization.Instance.GetText("Level"), _Level);
                }
            }

            _Interval.Begin(0.5f);
        }
    }
}
