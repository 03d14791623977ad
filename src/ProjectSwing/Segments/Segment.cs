/*
 * A level segment carrying its height, difficulty score, id and a prefab name derived from its
 * object name. MirrorOnY negates the x scale and calls every IMirrorHandler below it, inactive
 * ones included. It logs an error and stops outside play mode.
 */
using Beldaria.Utility;
using ProjectSwing.PolygonTool;
using UnityEngine;

namespace ProjectSwing.Segments
{
    public class Segment : MonoBehaviour
    {
        /// <summary>
        /// Height in world units of the segment prefab, with a predefined width.
        /// </summary>
        [HideInInspector]
        public float height = 0;

        [SerializeField]
        public int difficultyScore = 0;

        private string _prefabName = null;
        public string prefabName {
            get {
                // The name is computed once and cached. Stripping the clone and _mirrored suffixes
                // gives a segment and its mirrored variant the same prefab name.
                if (_prefabName == null) {
                    _prefabName = this.name.RemoveCloneSuffix().RemoveSuffix("_mirrored");
                }

                return _prefabName;
            }
        }

        public int id;

        public void MirrorOnY()
        {
            if (!Application.isPlaying) { //In-editor mirroring just doesn't work at all for some reason.
                Debug.LogError("Attempting to mirror segment while not running. This does not work, since CustomPolygon and SpikeStrip don't support mirroring");
                return;
            }
            transform.localScale = transform.localScale.SetX(-transform.localScale.x);
            var mirrorHandles = GetComponentsInChildren<IMirrorHandler>(true);
            foreach (var mirror in mirrorHandles) {
                mirror.MirrorOnY();
            }
        }

    }
}
