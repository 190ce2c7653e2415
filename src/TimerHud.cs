using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

/// <summary>
/// Counts down the time of a challenge; the component stays active and shows or hides its text.
/// </summary>
public class TimerHud : MonoBehaviour
{
    public GameBoard Board;
    public Text Text;

    bool _Running;
    float _TimeLeft;
    int _Shown = -1;

    void Awake()
    {
        if (!_Running)
            SetVisible(false);
    }

    /// <summary>
    /// Starts a countdown of the given time.
    /// </summary>
    public void Begin(float seconds)
    {
        _Running = true;
        _TimeLeft = seconds;
        _Shown = -1;
        SetVisible(true);
        ShowTime();
    }

    /// <summary>
    /// Stops the countdown without ending the challenge.
    /// </summary>
    public void End()
    {
        _Running = false;
        SetVisible(false);
    }

    void Update()
    {
        if (!_Running || Global.IsGamePaused)
            return;
        _TimeLeft -= Time.deltaTime;
        if (_TimeLeft <= 0)
        {
            End();
            Board.ChallengeTimeEnded();
        }
        else
            ShowTime();
    }

    void ShowTime()
    {
        int seconds = Mathf.CeilToInt(_TimeLeft);
        if (seconds == _Shown)
            return;
        _Shown = seconds;
        if (Localization.Instance.DefaultLanguage == 0)
            Text.text = Skill.Framework.Text.Persian.Convert(seconds);
        else
            Text.text = seconds.ToString();
    }

    void SetVisible(bool visible)
    {
        if (Text != null)
            Text.gameObject.SetActive(visible);
    }
}
