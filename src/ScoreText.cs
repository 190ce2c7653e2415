/*
 * Mirrors SaveGameManager.SaveData.Score into a text label, polling every 0.25 seconds and
 * rewriting it only when the score changes.
 */
using Skill.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;


public class ScoreText : MonoBehaviour
{
    private Text _Text;
    private Int32 _Score;
    private TimeWatch _Interval;
    private void Start()
    {
        // A starting value chosen so the first check writes the label, unless the score equals it.
        _Score = -9999999;
        _Text = GetComponent<Text>();
    }

    private void Update()
    {
        if (_Interval.IsOver)
        {
            int s = SaveGameManager.SaveData.Score;
            if (_Score != s)
            {
                _Score = s;
                _Text.text = _Score.ToString();
            }

            _Interval.Begin(0.25f);
        }
    }
}
