// Stand-in for the Unity engine's assets and built-in components. It is not the engine: nothing
// is drawn or played, each component only holds its values.
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        internal TextAsset(string name, string content)
        {
            this.name = name;
            this.content = content;
        }

        public string text { get { return content; } }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip audioClip;
        internal float volume = 1;

        public AudioClip clip
        {
            get { return audioClip; }
            set { audioClip = value; }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private Color color = Color.white;

        public bool isPlaying { get { return playing; } }

        public Color startColor
        {
            get { return color; }
            set { color = value; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
        }
    }

    public class Renderer : Component
    {
        private string layer = "Default";

        public string sortingLayerName
        {
            get { return layer; }
            set { layer = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Color tint = Color.white;

        public Color color
        {
            get { return tint; }
            set { tint = value; }
        }
    }

    public class TextMesh : Component
    {
        private string content = "";
        private Color tint = Color.white;
        private int size;

        public string text
        {
            get { return content; }
            set { content = value; }
        }

        public Color color
        {
            get { return tint; }
            set { tint = value; }
        }

        public int fontSize
        {
            get { return size; }
            set { size = value; }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Any enabled camera on an active object is taken, the first found. Unity returns
                // only a camera tagged MainCamera.
                return Engine.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>())
                    .FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>Screen and world points are the same here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Collider2D : Behaviour
    {
        internal float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public class Physics2D
    {
        /// <summary>The active collider nearest the origin, within its radius.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // Direction and distance are ignored here and only x and y count. Unity casts a ray
            // from the origin along the direction, up to the distance.
            Collider2D best = null;
            float bestDistance = float.MaxValue;
            foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
            {
                Collider2D c = go.GetComponent<Collider2D>();
                if (c == null || !c.enabled)
                {
                    continue;
                }
                Vector3 p = go.transform.position;
                float d = (float)System.Math.Sqrt((p.x - origin.x) * (p.x - origin.x) + (p.y - origin.y) * (p.y - origin.y));
                if (d <= c.radius && d < bestDistance)
                {
                    best = c;
                    bestDistance = d;
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
