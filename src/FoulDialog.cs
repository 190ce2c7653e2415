using Skill.Framework;

/// <summary>
/// Shows the text of a foul for a while.
/// </summary>
public class FoulDialog : InfoDialog
{
    /// <summary>
    /// Shows the localized text whose key is the foul's name.
    /// </summary>
    public void Show(FoulType foul)
    {
        if (foul == FoulType.None)
            return;
        base.Show(Localization.Instance.GetText(foul.ToString()));
    }
}
