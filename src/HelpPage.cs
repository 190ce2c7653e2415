using UnityEngine;
using Skill.Framework.ModernUI;

/// <summary>
/// The help: steps shown one after another.
/// </summary>
public class HelpPage : MenuPage
{
    /// <summary>
    /// The steps, in order; one is shown at a time.
    /// </summary>
    public GameObject[] Steps;

    int _Index;

    protected override void Awake()
    {
        base.Awake();
        ShowStep(_Index);
    }

    /// <summary>
    /// Goes back to the first step.
    /// </summary>
    public void ShowStartPage()
    {
        ShowStep(0);
    }

    /// <summary>
    /// Shows the next step, or closes the help after the last one.
    /// </summary>
    public void Next()
    {
        if (Steps != null && _Index < Steps.Length - 1)
            ShowStep(_Index + 1);
        else
            Back();
    }

    void ShowStep(int index)
    {
        _Index = index;
        if (Steps == null)
            return;
        for (int i = 0; i < Steps.Length; i++)
        {
            if (Steps[i] != null)
                Steps[i].SetActive(i == index);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (Menu != null && Menu.TopPage == this && Input.GetKeyDown(KeyCode.Escape))
            Back();
    }
}
