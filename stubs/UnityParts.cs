// Stand-in for the Unity engine's parts the game uses (UnityEngine): box colliders with plain
// overlap and ray tests instead of a physics engine, cameras with a flat one-unit-a-pixel view,
// particle effects that only time themselves, player prefs in a file, and WWW over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    /// <summary>A contact between two solid colliders, as one side is told of it.</summary>
    public class Collision
    {
        /// <summary>The other side's object.</summary>
        public GameObject gameObject;
    }

    /// <summary>Marks the object that moves: contacts are looked for only where one side has it.</summary>
    public class Rigidbody : Component { }

    /// <summary>An axis-aligned box of the given size about the object's position.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        Vector3 Min => transform.position - size / 2;
        Vector3 Max => transform.position + size / 2;

        internal bool Overlaps(Collider other)
        {
            for (int i = 0; i < 3; i++)
                if (Min[i] > other.Max[i] || other.Min[i] > Max[i]) return false;
            return true;
        }

        internal float DistanceTo(Vector3 p)
        {
            Vector3 min = Min, max = Max;
            return Vector3.Distance(p, new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z)));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float near = 0, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < Min[i] || o > Max[i]) return false;
                    continue;
                }
                float a = (Min[i] - o) / d, b = (Max[i] - o) / d;
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
                if (near > far) return false;
            }
            hitInfo = new RaycastHit { distance = near };
            return true;
        }
    }

    public static class LayerMask
    {
        static readonly string[] ms_layers = { "Default", "Plane", "TriggerCast", "TriggerItem", "Walls" };
        public static int NameToLayer(string name) => Array.IndexOf(ms_layers, name);
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> ms_touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> OnLayers(int mask) =>
            Object.FindObjectsOfType<Collider>().Where(c => (mask >> c.gameObject.layer & 1) != 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            OnLayers(layerMask).Where(c => c.DistanceTo(position) <= radius).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (var c in OnLayers(layerMask))
                if (c.Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            return any;
        }

        internal static void Clear() => ms_touching.Clear();

        /// <summary>After FixedUpdate: a pair that starts to overlap sends OnTriggerEnter (when either
        /// side is a trigger) or OnCollisionEnter to the behaviours of both objects.</summary>
        internal static void Contacts()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>();
            bool[] moving = all.Select(c => c.GetComponent<Rigidbody>() != null).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(moving[i] || moving[j]) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (ms_touching.Contains((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Tell(a, trigger ? b : new Collision { gameObject = b.gameObject }, trigger);
                    Tell(b, trigger ? a : new Collision { gameObject = a.gameObject }, trigger);
                }
            ms_touching = now;
        }

        static void Tell(Collider c, object other, bool trigger)
        {
            foreach (var b in c.gameObject.components.OfType<Behaviour>().Where(b => b.awoken).ToArray())
                Engine.Send(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", other);
        }
    }

    /// <summary>Looks along +z; one world unit is one screen pixel, the screen's middle on its axis.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        Vector3 Middle => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        public Vector3 WorldToScreenPoint(Vector3 position) => position - transform.position + Middle;
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(position.x, position.y, 0) - Middle + transform.position, Vector3.forward);
    }

    public class Projector : Behaviour { }

    /// <summary>No particles: it plays for its duration, then stops by itself.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        bool m_playing;
        float m_end;

        public bool isPlaying => m_playing && Time.time < m_end;

        public void Play()
        {
            m_playing = true;
            m_end = Time.time + duration;
        }

        public void Stop() => m_playing = false;
    }

    /// <summary>No pixels: a named placeholder.</summary>
    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    /// <summary>Kept in a file between runs, one key=value a line; the host may point it elsewhere.</summary>
    public static class PlayerPrefs
    {
        public static string Path = "playerprefs.txt";
        static Dictionary<string, int> ms_values;
        static string ms_loadedPath;

        static Dictionary<string, int> Values()
        {
            if (ms_loadedPath != Path)
            {
                ms_loadedPath = Path;
                ms_values = File.Exists(Path)
                    ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
            }
            return ms_values;
        }

        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            File.WriteAllLines(Path, ms_values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>A real HTTP GET; a coroutine yielding it resumes once the answer is in.</summary>
    public class WWW
    {
        static readonly HttpClient ms_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<HttpResponseMessage> m_request;
        string m_text, m_error;
        bool m_done;

        public WWW(string url)
        {
            try { m_request = ms_http.GetAsync(url); }
            catch (Exception e) { m_error = e.Message; m_done = true; }
        }

        public string text { get { Finish(); return m_text; } }
        public string error { get { Finish(); return m_error; } }

        internal bool Finish()
        {
            if (m_done) return true;
            m_done = true;
            try
            {
                HttpResponseMessage response = m_request.Result;
                m_text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { m_error = e.GetBaseException().Message; }
            return true;
        }
    }
}
