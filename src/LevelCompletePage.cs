/*
 * Fills the level-complete page with the level number and two scores and shows it. On Next it
 * closes the page and moves the board to the next level.
 */
using Skill.Framework;
using Skill.Framework.ModernUI;
using UnityEngine;

public class LevelCompletePage : MenuPage
{
    public GameBoard Board;
    public  UnityEngine.UI.Text LevelName;
    public  UnityEngine.UI.Text LevelScore;
    public UnityEngine.UI.Text RewardScore;


    public void Show(int levelNumber, int levelScore, int rewardScore)
    {
        // Language 0 puts the number in Persian.Convert form before the localized word; other
        // languages put the word first, as in "Level 7".
        if (Localization.Instance.DefaultLanguage == 0)
        {
            LevelName.text = string.Format("{1} {0}", Localization.Instance.GetText("Level"), Skill.Framework.Text.Persian.Convert(levelNumber));
        }
        else
        {
            LevelName.text = string.Format("{0} {1}", Localization.Instance.GetText("Level"), levelNumber);
        }
        LevelScore.text = levelScore.ToString();
        RewardScore.text = rewardScore.ToString();
        Menu.ShowPage(this);
    }
    public void Next()
    {
        // The page is closed before Board.NextLevel runs.
        Back();
        Board.NextLevel();
    }
}
