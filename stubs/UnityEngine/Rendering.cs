// Stand-in for the Unity engine: rendering components and assets; headless, they only hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id))
                {
                    id = Ids.Count + 1;
                    Ids[name] = id;
                }
                return id;
            }
        }

        /// <summary>
        /// Ignores its arguments, where Unity would set a global colour that shaders read.
        /// </summary>
        public static void SetGlobalColor(int nameID, Color value)
        {
        }
    }

    public class Mesh : Object
    {
        private int[] _triangles = new int[0];

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        public int[] triangles
        {
            get => _triangles;
            set => _triangles = value ?? new int[0];
        }

        /// <summary>
        /// Both are no-ops, so nothing computes normals or bounds as Unity does.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        private Material _material;

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material material
        {
            // Creates a blank Material on first read, while Unity instead returns a copy of the
            // renderer's shared material.
            get => _material ??= new Material();
            set => _material = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _positions.Length)
            {
                _positions[index] = position;
            }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        private float _duration = 5f;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Play and Stop do nothing here, and no particles are emitted.
        /// </summary>
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    // Falls back to the first enabled camera of any tag, where Unity returns null
                    // when no enabled camera is tagged MainCamera.
                    first ??= camera;
                }
                return first;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class GUILayout
    {
        public static void Label(string text) => EngineHost.GuiDrawn.Add(text);

        public static bool Button(string text)
        {
            EngineHost.GuiDrawn.Add(text);
            return text == EngineHost.GuiPressed;
        }
    }
}

namespace UnityEngine.Assertions
{
}
