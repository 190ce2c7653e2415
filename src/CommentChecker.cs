using UnityEngine;

/// <summary>
/// Tells whether the player can be asked to rate the game.
/// </summary>
public class CommentChecker : MonoBehaviour
{
    /// <summary>
    /// True when the rate page can be opened: the market is not Bazaar, or the player is logged in there.
    /// </summary>
    public bool IsCommentAvailable
    {
        get { return Skill.Android.AndroidUtil.Instance.Market != Skill.Android.AndroidUtil.MarketType.Bazzar || Skill.Android.AndroidUtil.Instance.IsBazzarLoggedIn(); }
    }
}
