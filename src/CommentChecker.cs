using UnityEngine;

/// <summary>
/// Tells whether the player can be asked to rate the game.
/// </summary>
public class CommentChecker : MonoBehaviour
{
    /// <summary>
    /// True when the device's market has a rate page to open.
    /// </summary>
    public bool IsCommentAvailable
    {
        get { return Skill.Android.AndroidUtil.Instance != null; }
    }
}
