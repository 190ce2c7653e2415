using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.ModernUI;

/// <summary>
/// Offers a timed challenge: its time, reward and cost.
/// </summary>
public class ChallengePage : MenuPage
{
    public GameBoard Board;
    public Text TimeText;
    public Text RewardText;
    public Text CostText;

    /// <summary>
    /// Fills the texts and shows the page.
    /// </summary>
    public void Show(float seconds, int reward, int cost)
    {
        TimeText.text = FormatNumber(Mathf.CeilToInt(seconds));
        RewardText.text = FormatNumber(reward);
        CostText.text = FormatNumber(cost);
        Menu.ShowPage(this);
    }

    /// <summary>
    /// The number in the digits of the language in use.
    /// </summary>
    static string FormatNumber(int n)
    {
        if (Localization.Instance.DefaultLanguage == 0)
            return Skill.Framework.Text.Persian.Convert(n);
        return n.ToString();
    }

    public void Accept()
    {
        Back();
        Board.AcceptChallenge();
    }

    public void Reject()
    {
        Back();
        Board.RejectChallenge();
    }
}
