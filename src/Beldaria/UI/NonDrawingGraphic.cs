using UnityEngine.UI;

namespace Beldaria.UI
{
    /// <summary>
    /// From https://forum.unity.com/threads/how-do-you-set-uiimage-to-no-image.263724/
    /// </summary>
    public class NonDrawingGraphic : Graphic
    {
        /// <summary>
        /// No-op dirty setters mean no material or mesh rebuild is ever requested, so nothing is
        /// drawn.
        /// </summary>
        public override void SetMaterialDirty() { }
        public override void SetVerticesDirty() { }
 
        /// Probably not necessary since the chain of calls `Rebuild()`->`UpdateGeometry()`->`DoMeshGeneration()`->`OnPopulateMesh()` won't happen; so here really just as a fail-safe.
        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); } 
    }
}
