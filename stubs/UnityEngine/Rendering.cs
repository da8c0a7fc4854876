// Stand-in for the Unity engine: renderers, camera, animator, audio, particles and 2D physics. Nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>An orthographic camera; Render draws nothing.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }
        public void Render() { }
        /// <summary>
        /// Rotation and the input z are ignored and the camera's own z is kept; Unity puts the
        /// point p.z units in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((w.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, 0);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
    }

    /// <summary>Keeps its parameters and the last state played.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string state { get; set; } = string.Empty;
        // The event the view's animation calls: a method of the object's scripts, sent eventTime seconds after the animation starts playing (none when empty).
        internal string eventMethod = string.Empty;
        internal float eventTime;
        float played;
        bool fired;
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; played = 0; fired = false; }
        internal void Tick()
        {
            if (eventMethod.Length == 0 || fired || !isActiveAndEnabled) return;
            played += Time.deltaTime;
            if (played < eventTime - 0.00001f) return;
            fired = true;
            gameObject.SendMessage(eventMethod);
        }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
        internal override void AfterClone()
        {
            typeof(Animator).GetField(nameof(parameters), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(this, new Dictionary<string, object>(parameters));
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even when loop is off; Unity clears it when the clip
        /// ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public class MainModule { public bool loop { get; set; } = true; }
        public MainModule main { get; private set; } = new MainModule();
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        internal override void AfterClone() { main = new MainModule { loop = main.loop }; }
    }

    public class Collider2D : Behaviour { }

    /// <summary>A box in world units around the object's position (offset and size scaled by the object).</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
        public Rect WorldRect
        {
            get
            {
                var p = transform.position; var s = transform.lossyScale;
                float w = System.Math.Abs(size.x * s.x), h = System.Math.Abs(size.y * s.y);
                return new Rect(p.x + offset.x * s.x - w / 2, p.y + offset.y * s.y - h / 2, w, h);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>Hits the active 2D box collider whose world rectangle holds the point (the last one in scene order, the one drawn on top).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // direction is never used, and only box colliders can be hit.
            BoxCollider2D best = null;
            foreach (var root in Engine.roots.ToArray())
                foreach (var box in root.GetComponentsInChildren<BoxCollider2D>())
                    if (box.enabled && box.WorldRect.Contains(origin)) best = box;
            return new RaycastHit2D { collider = best, point = origin };
        }
    }
}
