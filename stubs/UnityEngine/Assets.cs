// Stand-in for the game engine (UnityEngine): assets, sound (there is no sound device) and the camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _Text;

        public TextAsset(string text)
        {
            _Text = text;
        }

        public string text
        {
            get { return _Text; }
        }
    }

    /// <summary>A blank placeholder picture of the given size.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Records the clips it is asked to play.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Names of the clips played so far, in order.</summary>
        public static readonly List<string> Played = new List<string>();

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                Played.Add(clip.name);
            }
        }
    }

    /// <summary>
    /// A camera looking straight down on the board (along -y): screen x runs along world x, screen y along
    /// world z, orthographicSize world units from the screen's middle to its top.
    /// </summary>
    public class Camera : MonoBehaviour
    {
        private static readonly List<Camera> _Cameras = new List<Camera>();

        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                _Cameras.RemoveAll(c => c == null);
                return _Cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy);
            }
        }

        private void Awake()
        {
            _Cameras.Add(this);
        }

        private float UnitsPerPixel
        {
            get { return 2f * orthographicSize / Screen.height; }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var c = transform.position;
            var origin = new Vector3(c.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel, c.y, c.z + (position.y - Screen.height * 0.5f) * UnitsPerPixel);
            return new Ray(origin, Vector3.down);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width * 0.5f, (position.z - c.z) / UnitsPerPixel + Screen.height * 0.5f, c.y - position.y);
        }
    }
}
