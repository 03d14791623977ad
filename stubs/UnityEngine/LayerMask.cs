// Stand-in for the Unity engine: LayerMask and the layer table (Unity's built-ins; project layers from 8 on first use).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        private static readonly List<string> Layers = new List<string>(Names);

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (Layers)
            {
                int index = Layers.IndexOf(layerName);
                // Unlike Unity, which returns -1 for an unknown name, this stub registers the name
                // as the next free layer while fewer than 32 exist.
                if (index < 0 && Layers.Count < 32)
                {
                    Layers.Add(layerName);
                    index = Layers.Count - 1;
                }
                return index;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (Layers)
            {
                return layer >= 0 && layer < Layers.Count ? Layers[layer] ?? "" : "";
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
