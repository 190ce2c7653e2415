// Small working replacement for the maker's framework (Skill.Framework.UI): written from its callers in this repository.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Shows its images one after another, each for ImageTime seconds, then loads NextScene.
    /// </summary>
    public class SplashScreen : DynamicBehaviour
    {
        [Serializable]
        public class SplashImage
        {
            public Texture2D Image;
            /// <summary>Size as a share of the screen's width and height.</summary>
            public float WidthPercent = 1;
            public float HeightPercent = 1;
        }

        public SplashImage[] Images;
        public float ImageTime = 2;
        public string NextScene;
        /// <summary>Where the current image is drawn, if set.</summary>
        public UnityEngine.UI.Image Display;

        private int _Index = -1;
        private TimeWatch _TW;

        /// <summary>The image on screen, or null before the first and after the last.</summary>
        public SplashImage Current
        {
            get { return Images != null && _Index >= 0 && _Index < Images.Length ? Images[_Index] : null; }
        }

        protected override void Start()
        {
            base.Start();
            ShowImage(0);
        }

        protected override void Update()
        {
            base.Update();
            if (_TW.IsEnabledAndOver)
                ShowImage(_Index + 1);
        }

        private void ShowImage(int index)
        {
            _Index = index;
            SplashImage image = Current;
            if (image == null)
            {
                _TW.End();
                if (Display != null)
                    Display.sprite = null;
                if (!string.IsNullOrEmpty(NextScene))
                    SceneManager.LoadScene(NextScene);
                return;
            }
            if (Display != null)
                Display.sprite = image.Image == null ? null : Sprite.Create(image.Image, new Rect(0, 0, image.Image.width, image.Image.height), new Vector2(0.5f, 0.5f));
            _TW.Begin(ImageTime);
        }
    }
}
