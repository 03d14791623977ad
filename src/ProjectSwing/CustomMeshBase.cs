/*
 * Base for components that build a procedural mesh in the editor. ExecuteInEditMode lets Awake and
 * Update run outside play mode. There, Awake makes sure a MeshFilter and a MeshRenderer exist,
 * assigns a new Mesh, and calls the subclass's GenerateMesh, which Update then calls again every
 * frame. In play mode both return at once, so these fields stay unset and this class never calls
 * GenerateMesh.
 */
using UnityEngine;

namespace ProjectSwing
{
    [ExecuteInEditMode]
    public abstract class CustomMeshBase : MonoBehaviour
    {
        protected Vector3[] _vertices;
        protected Mesh _mesh;
        protected MeshFilter _meshFilter;
        protected MeshRenderer _meshRenderer;

        private void Awake()
        {
            if (Application.isPlaying)
                return;

            _meshFilter = GetComponent<MeshFilter>();
            if (_meshFilter == null)
            {
                _meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            _meshRenderer = GetComponent<MeshRenderer>();
            if (_meshRenderer == null)
            {
                _meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }

            _mesh = new Mesh();
            _meshFilter.mesh = _mesh;

            GenerateMesh();
        }

        private void Update()
        {
            if (Application.isPlaying)
                return;

            GenerateMesh();
        }

        /// <summary>
        /// Subclasses fill _mesh here. Because it runs on every editor Update, edits to serialized
        /// fields show up without a manual rebuild.
        /// </summary>
        public abstract void GenerateMesh();
    }
}
