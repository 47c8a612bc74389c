/*
 * Base class for shapes drawn through a MeshRenderer. It marks the geometry as Flat, caches the
 * MeshFilter and MeshRenderer, and supplies a default material, UVs and a triangulation.
 * Subclasses provide the vertices. createMesh builds the mesh in the base class and then hands it
 * to the MeshFilter. The UV and triangle generators read the vertices field, so that field must
 * already be set by calculateVertices or by the Vertices-mode array, as the base createMesh
 * ensures.
 */
using Dradato.Unity.CaldaNix;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives
{
    /// <summary>
    /// Represents a vertex mesh with <see cref="VertexMeshGeometry.Flat"/> geometry.
    /// Can be rendered with a <see cref="MeshRenderer"/> component.
    /// </summary>
    [RequireComponent(typeof(Transform))]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public abstract class AbstractFlatShape : AbstractVertexMesh
    {
        protected MeshRenderer meshRenderer = null;
        protected MeshFilter meshFilter = null;

        #region Unity Class Members

        protected override void Awake()
        {
            base.Awake();

            // This mesh has flat geometry.
            meshGeometry = VertexMeshGeometry.Flat;


            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();

            // A default material with the Standard shader is created only when none is assigned.
            // Its DontSave flag is what lets OnDestroy recognize and destroy it.
            if (material == null)
            {
                material = new Material(Shader.Find("Standard"));
                material.hideFlags = HideFlags.HideAndDontSave;
                material.name = GetType().Name + "_DefaultMaterial";
                meshRenderer.material = material;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (material != null && (material.hideFlags & HideFlags.DontSave) != 0)
            {
                DestroyImmediate(material);
            }
        }

        #endregion


        /// <summary>
        /// Creates a new mesh and assigns it to the <see cref="MeshFilter"/> component for rendering.
        /// </summary>
        public override Mesh createMesh()
        {
            var mesh = base.createMesh();

            meshFilter.mesh = mesh;
            return mesh;
        }


        #region AbstractVertexMesh

        public override Vector2[] generateUVs()
        {
            Vector2[] uvs = new Vector2[this.vertices.Length];

            for (int i = 0; i < this.vertices.Length; i++)
            {
                // UVs alternate by index parity: even vertices get (0,0) and odd vertices get
                // (1,1).
                if (i % 2 == 0)
                {
                    uvs[i] = new Vector2(0, 0);
                }
                else
                {
                    uvs[i] = new Vector2(1, 1);
                }
            }

            return uvs;
        }

        public override int[] generateTriangles()
        {
            // Triangulates as a fan from vertex 0, so n vertices give n - 2 triangles. Example: 4
            // vertices give [0,1,2, 0,2,3].
            int[] triangles = new int[3 * (this.vertices.Length - 2)];

            int firstPoint = 0;
            int secondPoint = 1;
            int thirdPoint = 2;
            for (int i = 0; i < triangles.Length; i += 3)
            {
                triangles[i] = firstPoint;
                triangles[i + 1] = secondPoint;
                triangles[i + 2] = thirdPoint;

                secondPoint++;
                thirdPoint++;
            }

            return triangles;
        }

        #endregion
    }
}
