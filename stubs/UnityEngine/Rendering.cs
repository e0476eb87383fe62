// Part of a plain stand-in for the Unity engine: renderers and their visibility, materials, textures,
// meshes, text meshes, particle systems, the animator and the camera. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        [NonSerialized] bool ownMaterial;
        [NonSerialized] bool visible;

        public Material sharedMaterial { get => shared; set { shared = value; ownMaterial = false; } }
        /// <summary>This renderer's own copy of its material, made on first use (same name).</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && shared != null) { shared = new Material(shared); ownMaterial = true; }
                return shared;
            }
            set => sharedMaterial = value;
        }
        public bool isVisible => visible;
        /// <summary>The unit cube centred on the object, carried through its world matrix.</summary>
        public Bounds bounds => transform.World.Box(Vector3.zero, Vector3.one * 0.5f);

        /// <summary>
        /// Visible: enabled, active, and its bounds meet a box around the main camera (|dx| &lt;= 16, |dy| &lt;= 11).
        /// OnBecameVisible/OnBecameInvisible go to the object's scripts when that changes.
        /// </summary>
        internal static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            Vector3 eye = cam != null ? cam.transform.position : Vector3.zero;
            foreach (var r in EngineHost.components.OfType<Renderer>().ToArray())
            {
                if (r.dead) continue;
                bool now = cam != null && r.enabled && r.go.activeInHierarchy && r.InView(eye);
                if (now == r.visible) continue;
                r.visible = now;
                EngineHost.Send(r.go, now ? m => m.OnBecameVisible : m => m.OnBecameInvisible);
            }
        }
        bool InView(Vector3 eye)
        {
            Bounds b = bounds;
            return Math.Abs(b.center.x - eye.x) <= 16 + b.extents.x && Math.Abs(b.center.y - eye.y) <= 11 + b.extents.y;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 5f; }

    public class Material : Object
    {
        static readonly Color unset = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
        }
        /// <summary>"_Color" is the main colour; another property never set reads (0.5, 0.5, 0.5, 0.5).</summary>
        public Color GetColor(string property) =>
            property == "_Color" ? color : colors.TryGetValue(property, out var c) ? c : unset;
        public void SetColor(string property, Color value)
        {
            if (property == "_Color") color = value; else colors[property] = value;
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        /// <summary>A copy each way, as the engine hands them out.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        internal Mesh Copy() => new Mesh { name = name, verts = verts };
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool ownMesh;
        public Mesh sharedMesh { get => shared; set { shared = value; ownMesh = false; } }
        /// <summary>This filter's own copy of its mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!ownMesh) { shared = shared is null ? new Mesh() : shared.Copy(); ownMesh = true; }
                return shared;
            }
            set => sharedMesh = value;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    /// <summary>Records what the scripts ask of it: speed, layer weights, the state played and parameters.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public int layerCount { get; set; } = 1;
        [NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        /// <summary>The last state asked for with Play (not an engine member: for the host and tests).</summary>
        [field: NonSerialized] public string currentState { get; private set; }

        public void Play(string stateName) => currentState = stateName;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0;

        /// <summary>A stable hash of the name (32-bit FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => EngineHost.components.OfType<Camera>()
            .FirstOrDefault(c => !c.dead && c.enabled && c.CompareTag("MainCamera") && c.go.activeInHierarchy);

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>From the camera's position through the pixel ((0,0) bottom-left); the camera looks along +z.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            var local = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * local.normalized);
        }

        /// <summary>The inverse of ScreenPointToRay: pixel coordinates, z the depth along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float nx = local.x / (local.z * TanHalf * aspect), ny = local.y / (local.z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, local.z);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
        public static Color fogColor = Color.gray;
    }
}
