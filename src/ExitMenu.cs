/*
 * Shows a game image, title and description taken from the AdvertisementManager, then quits the
 * application. Awake creates a manager object when no instance exists. Start fills the card and
 * arms a countdown of Delay seconds when content is available; otherwise FastExit arms a
 * zero-length countdown. Update quits once the countdown is over and drives the ExitFill bar from
 * it. OpenPage forwards a click to the manager only while content is available.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Ads;

public class ExitMenu : MonoBehaviour
{
    public float Delay = 3.0f;

    public Image Image;
    public Text GameTitle;
    public Text GameDescription;
    public Image ExitFill;

    private TimeWatch _DelayTW;

    void Awake()
    {
        if (AdvertisementManager.Instance == null)
        {
            GameObject go = new GameObject("AdvertisementManager");
            go.AddComponent<AdvertisementManager>();
        }
    }

    void Start()
    {
        if (AdvertisementManager.Instance != null)
        {
            if (AdvertisementManager.Instance.IsAvailable)
            {
                Texture2D t = AdvertisementManager.Instance.GetGameImage();
                if (t != null)
                {
                    // The sprite covers the whole texture with a centred pivot; when no texture
                    // comes back, the Image keeps the sprite it already had.
                    Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                    Image.sprite = s;
                }
                if (GameTitle != null)
                {
                    GameTitle.text = AdvertisementManager.Instance.GameTitle;
                }
                if (GameDescription != null)
                {
                    GameDescription.text = AdvertisementManager.Instance.GameDescription;
                }
                _DelayTW.Begin(Delay);
            }
            else
            {
                FastExit();
            }
        }
        else
        {
            FastExit();
        }
    }

    private void FastExit()
    {
        // With zero length, Update quits on the first frame that finds the watch over, and the
        // card shows plain black until then.
        _DelayTW.Begin(0f);
        Image.color = Color.black;
    }

    void Update()
    {
        if (_DelayTW.IsEnabledAndOver)
        {
            _DelayTW.End();
            Application.Quit();
        }
        // Set every frame from the countdown's progress, so the bar fills toward the moment of
        // quitting.
        ExitFill.fillAmount = _DelayTW.Percent;
    }

    public void OpenPage()
    {
        if (AdvertisementManager.Instance != null && AdvertisementManager.Instance.IsAvailable)
        {
            AdvertisementManager.Instance.OpenPage();
        }
    }
}
