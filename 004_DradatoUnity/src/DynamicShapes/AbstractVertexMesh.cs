using Dradato.Unity.DynamicShapes.Animation;
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes
{
    [ExecuteInEditMode, DisallowMultipleComponent]
    public abstract class AbstractVertexMesh : MonoBehaviour
    {
        #region Public Members

        public const string SHARED_PREFIX = "SharedMesh";
        public const string INSTANCE_PREFIX = "Mesh";

        [ReadOnlyInspector]
        public VertexMeshShape meshShape = default;

        [ReadOnlyInspector]
        public VertexMeshGeometry meshGeometry = default;

        [Header("Vertex Mesh:")]
        public UpdateBehaviour updateBehaviour = UpdateBehaviour.Static;

        [ReadOnlyInspector("updateBehaviour", "Vertices")]
        public volatile Vector3[] vertices;

        [ReadOnlyInspector]
        public Mesh generatedMesh = null;

        [ReadOnlyInspector]
        public Material material = null;

        #endregion

        #region Protected Members

        protected bool meshGeometryChanged = false;
        private UpdateBehaviour lastUpdateBehaviour = default;

        /// <summary>
        /// Normalizes the dimensions of the <see cref="AbstractVertexMesh"/>.
        /// This method has to be called whenever the instance of the <see cref="AbstractVertexMesh"/> is
        /// meant to be <see cref="UpdateBehaviour.Static"/>.
        /// </summary>
        protected abstract void normalizeDimensions();

        #endregion


        public bool MeshGeometryChanged
        {
            get { return meshGeometryChanged; }
        }


        #region Unity Class Members

        protected virtual void Awake()
        {
            lastUpdateBehaviour = updateBehaviour;
            meshGeometryChanged = false;
        }

        protected virtual void OnValidate()
        {
            if (lastUpdateBehaviour != updateBehaviour)
            {
                meshGeometryChanged = true;

                if (updateBehaviour == UpdateBehaviour.Static)
                {
                    normalizeDimensions();
                }
            }
        }

        protected virtual void Update()
        {
            if (generatedMesh == null)
            {
                return;
            }

            // Only update for dynamic shape instancing.
            if (updateBehaviour == UpdateBehaviour.Static)
            {
                return;
            }

            // Calculate new shape with provided parameters.
            if (updateBehaviour == UpdateBehaviour.Shape)
            {
                calculateVertices();
            }


            // Check if we got a new vertices configuration.
            // If so: tell that the mesh geometry has changed.
            if (vertices.Length != generatedMesh.vertices.Length)
            {
                meshGeometryChanged = true;
                return;
            }

            generatedMesh.vertices = vertices;
        }

        protected virtual void OnDestroy()
        {
            // Removes the mesh from the pool and destroys the mesh if needed.
            destroyMesh();
        }

        #endregion

        #region Mesh Generation/Manipulation

        /// <summary>
        ///     Create a Mesh for the object.
        ///     Meshes are pooled automatically with respect towards
        ///     their <see cref="UpdateBehaviour"/>.
        /// </summary>
        public virtual Mesh createMesh()
        {
            var foundMesh = VertexMeshPool.find(this);
            bool generatedNewMesh = false;

            // Generate a new mesh corresponding to the set update behaviour.
            if (updateBehaviour == UpdateBehaviour.Static)
            {
                if (!foundMesh.HasValue)
                {
                    generatedMesh = new Mesh();
                    generatedMesh.name = SHARED_PREFIX + GetType().Name;
                    generatedNewMesh = true;
                }
                else
                {
                    // Disregard self-generated vertices and take the ones from the shared mesh instance.
                    generatedMesh = foundMesh.Value.mesh;
                    vertices = generatedMesh.vertices;
                }
            }
            else
            {
                generatedMesh = new Mesh();
                generatedMesh.name = INSTANCE_PREFIX + GetType().Name +
                                     string.Format("{0:####}", getDynamicMeshInstances());
                generatedNewMesh = true;
            }


            // Write geometry (vertices, uvs, triangles) to mesh.
            if (generatedNewMesh)
            {
                if (updateBehaviour != UpdateBehaviour.Vertices)
                {
                    generatedMesh.vertices = this.calculateVertices();
                }
                else
                {
                    generatedMesh.vertices = this.vertices;
                }

                generatedMesh.uv = this.generateUVs();

                var tris = generateTriangles();

                if (tris.Length % 3 == 0)
                {
                    generatedMesh.triangles = tris;
                }

                generatedMesh.RecalculateNormals();
                generatedMesh.RecalculateBounds();
            }


            // Mark dynamic which causes faster mesh updates.
            generatedMesh.MarkDynamic();
            generatedMesh.hideFlags = HideFlags.HideAndDontSave;

            // Add to pool and return the mesh.
            VertexMeshPool.add(this);
            return generatedMesh;
        }

        /// <summary>
        /// Rebuilds the mesh for the given geometry.
        /// </summary>
        public void rebuildMesh()
        {
            meshGeometryChanged = false;
            lastUpdateBehaviour = updateBehaviour;

            destroyMesh();
            createMesh();

            // Update the animation interface if available to track possible changes of the geometry.
            var vertexAnimInterface = GetComponent<AbstractVertextAnimInterface>();
            if (vertexAnimInterface != null)
            {
                vertexAnimInterface.updateFromMesh();
            }
        }

        /// <summary>
        /// Destroys the current mesh if valid.
        /// Also removes it from the mesh pool.
        /// </summary>
        public void destroyMesh()
        {
            if (VertexMeshPool.remove(this))
            {
                Object.DestroyImmediate(generatedMesh);
            }
        }

        #endregion

        protected Material findDefaultMaterial(string name)
        {
            var found = FindObjectsOfType<Material>();

            foreach (var material in found)
            {
                if (material.name.Equals(name))
                {
                    return material;
                }
            }

            return null;
        }

        protected int getDynamicMeshInstances()
        {
            var meshes = FindObjectsOfType<Mesh>();
            int count = 0;

            foreach (var mesh in meshes)
            {
                if (mesh.name.StartsWith(INSTANCE_PREFIX + GetType().Name))
                {
                    count++;
                }
            }

            return count;
        }


        #region AbstractVertexMesh

        public abstract Vector3[] calculateVertices();
        public abstract Vector2[] generateUVs();
        public abstract int[] generateTriangles();

        #endregion
    }
}
