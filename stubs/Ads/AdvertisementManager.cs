// Stand-in for the exit screen's ad service (Skill.Ads): the advertised game is what the scene sets.
using UnityEngine;
using Skill.Android;

namespace Skill.Ads
{
    /// <summary>
    /// The game advertised on the exit screen.
    /// </summary>
    public class AdvertisementManager : MonoBehaviour
    {
        public string Title;
        public string Description;
        public Texture2D Image;
        public string Package;

        public static AdvertisementManager Instance { get; private set; }

        public bool IsAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(Title);
            }
        }

        public string GameTitle
        {
            get
            {
                return Title;
            }
        }

        public string GameDescription
        {
            get
            {
                return Description;
            }
        }

        void Awake()
        {
            Instance = this;
        }

        public Texture2D GetGameImage()
        {
            return Image;
        }

        public void OpenPage()
        {
            AndroidUtil.Instance.OpenPage(Package);
        }
    }
}
