// Small working replacement for the maker's framework (Skill.Framework.ModernUI): written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Skill.Framework.ModernUI
{
    /// <summary>
    /// A stack of pages: the top one is in front.
    /// </summary>
    public class MenuManager : DynamicBehaviour
    {
        private readonly List<MenuPage> _Pages = new List<MenuPage>();

        /// <summary>The page in front, or null when none is shown.</summary>
        public MenuPage TopPage { get { return _Pages.Count > 0 ? _Pages[_Pages.Count - 1] : null; } }

        /// <summary>Hides the page in front and shows this one instead.</summary>
        public void ShowPage(MenuPage page)
        {
            if (page == null)
                return;
            MenuPage top = TopPage;
            if (top != null && top != page)
                top.gameObject.SetActive(false);
            Push(page);
        }

        /// <summary>Shows this page over the one in front, which stays visible.</summary>
        public void ShowDialog(MenuPage page)
        {
            if (page != null)
                Push(page);
        }

        /// <summary>Closes the page in front; the one below shows again.</summary>
        public void Back()
        {
            MenuPage top = TopPage;
            if (top == null)
                return;
            _Pages.RemoveAt(_Pages.Count - 1);
            top.gameObject.SetActive(false);
            top = TopPage;
            if (top != null && !top.gameObject.activeSelf)
                top.gameObject.SetActive(true);
        }

        private void Push(MenuPage page)
        {
            _Pages.Remove(page);
            _Pages.Add(page);
            page.Show();
        }
    }

    /// <summary>
    /// A page of a MenuManager found up its parents.
    /// </summary>
    public class MenuPage : DynamicBehaviour
    {
        public MenuManager Menu { get { return GetComponentInParent<MenuManager>(); } }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>Closes this page when it is in front.</summary>
        public virtual void Back()
        {
            MenuManager menu = Menu;
            if (menu != null && menu.TopPage == this)
                menu.Back();
        }
    }

    /// <summary>
    /// A cover whose alpha runs to 0 (FadeIn) or to 1 (FadeOut) over the given time.
    /// </summary>
    public class Fading : DynamicBehaviour
    {
        public UnityEngine.UI.Image Image;
        public float FadeInTime = 1;
        public float FadeOutTime = 1;

        private float _Alpha;
        private float _From;
        private float _To;
        private TimeWatch _TW;

        /// <param name="reset">Start from a full cover; else from the current alpha.</param>
        public void FadeIn(bool reset)
        {
            Fade(reset ? 1 : _Alpha, 0, FadeInTime);
        }

        /// <param name="reset">Start from no cover; else from the current alpha.</param>
        public void FadeOut(bool reset)
        {
            Fade(reset ? 0 : _Alpha, 1, FadeOutTime);
        }

        private void Fade(float from, float to, float time)
        {
            _From = from;
            _To = to;
            _TW.Begin(time * Mathf.Abs(to - from));
            SetAlpha(from);
        }

        protected override void Update()
        {
            base.Update();
            if (_TW.IsEnabled)
            {
                SetAlpha(Mathf.Lerp(_From, _To, _TW.Percent));
                if (_TW.IsOver)
                    _TW.End();
            }
        }

        private void SetAlpha(float alpha)
        {
            _Alpha = alpha;
            if (Image != null)
            {
                Color c = Image.color;
                c.a = alpha;
                Image.color = c;
                Image.enabled = alpha > 0;
            }
        }
    }

    /// <summary>
    /// A page that posts fields to the scoreboard server at Url and shows its answer. The answer
    /// is handled in the Update after the request, one frame later.
    /// </summary>
    public abstract class ScoreboardPage : MenuPage
    {
        private static readonly HttpClient _Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

        public string Url;

        private Task<string> _Request;

        protected abstract string Id { get; }

        protected abstract void EnablePage(bool enable);

        protected abstract void ShowError(string error);

        /// <summary>The fields to post, or null to post nothing.</summary>
        protected abstract Scoreboard.Field[] GetPostFields();

        protected abstract void UpdateList(string data);

        /// <summary>
        /// Posts every field Name=Value plus Hash: the lowercase hex SHA-256 of the values of the
        /// fields marked Hash, joined in order.
        /// </summary>
        public void Get()
        {
            if (_Request != null)
                return;
            Scoreboard.Field[] fields = GetPostFields();
            if (fields == null)
                return;
            var form = new List<KeyValuePair<string, string>>();
            var hashed = new StringBuilder();
            foreach (Scoreboard.Field f in fields)
            {
                form.Add(new KeyValuePair<string, string>(f.Name, f.Value ?? string.Empty));
                if (f.Hash)
                    hashed.Append(f.Value);
            }
            form.Add(new KeyValuePair<string, string>("Hash", Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(hashed.ToString())))));
            EnablePage(false);
            _Request = Post(Url, new FormUrlEncodedContent(form));
        }

        private static async Task<string> Post(string url, HttpContent content)
        {
            using (HttpResponseMessage response = await _Client.PostAsync(url, content).ConfigureAwait(false))
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
                return body;
            }
        }

        protected override void Update()
        {
            base.Update();
            if (_Request == null)
                return;
            Task<string> request = _Request;
            _Request = null;
            string body = null;
            string error = null;
            try
            {
                body = request.GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                error = e.Message;
            }
            EnablePage(true);
            if (error != null)
                ShowError(error);
            else
                UpdateList(body);
        }
    }
}

namespace Skill.Framework.Scoreboard
{
    /// <summary>A posted field; those marked Hash go into the checksum.</summary>
    public class Field
    {
        public string Name;
        public string Value;
        public bool Hash;
    }
}
