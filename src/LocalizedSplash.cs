/*
 * Before the splash runs, this swaps its first image for a language-specific texture. The Persian
 * texture is used when the selected language is named Persian. Otherwise the English texture is
 * used at half its width and height percentages.
 */
using UnityEngine;
using Skill.Framework.UI;
using Skill.Framework;

public class LocalizedSplash : SplashScreen
{
    public Texture2D Persian;
    public Texture2D English;

    protected override void Start()
    {
        if (Localization.Instance.SelectedLanguage.Name == "Persian")
        {
            this.Images[0].Image = this.Persian;
        }
        else
        {
            this.Images[0].Image = this.English;
            this.Images[0].HeightPercent *= 0.5f;
            this.Images[0].WidthPercent *= 0.5f;
        }

        base.Start();
    }
}
