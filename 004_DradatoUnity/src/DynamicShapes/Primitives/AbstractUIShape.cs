/*
 * Base class for shapes drawn through a CanvasRenderer, where the mesh is filled from a
 * VertexHelper instead of being written directly. createMesh resets the helper. The base class's
 * calls to generateUVs and generateTriangles then add each vertex, with the current color, and
 * each fan triangle to it, and the helper overwrites the mesh before it is set on the canvas
 * renderer. Update repeats that fill every frame unless the shape is Static with an unchanged
 * color, and then sizes the RectTransform to the vertex bounds. The default UI material is created
 * on demand and destroyed together with the component.
 */
using System;
using Dradato.Unity.DynamicShapes;
using Dradato.Unity.CaldaNix;
using UnityEngine;
using UnityEngine.UI;

namespace Dradato.Unity.DynamicShapes.Primitives
{
    /// <summary>
    /// Represents a vertex mesh with <see cref="VertexMeshGeometry.UI"/> geometry.
    /// Can be rendered with a <see cref="CanvasRenderer"/> component.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class AbstractUIShape : AbstractVertexMesh
    {
        public Color32 color = Color.white;

        #region Protected Members

        protected CanvasRenderer canvasRenderer = null;
        protected RectTransform rectTransform = null;

        protected VertexHelper vertexHelper = new VertexHelper();

        #endregion

        #region Private Members

        /// <summary>
        /// Holds the last color written into the mesh, so a Static shape is refilled only after
        /// color changes.
        /// </summary>
        private Color32 activeColor = Color.white;

        #endregion

        #region Unity Class Members

        protected override void Awake()
        {
            base.Awake();

            // This mesh has UI geometry.
            meshGeometry = VertexMeshGeometry.UI;

            canvasRenderer = GetComponent<CanvasRenderer>();
            vertexHelper = new VertexHelper();

            if (material == null)
            {
                createMaterial();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (generatedMesh == null)
            {
                return;
            }

            // If the vertex count differs from the mesh, the geometry needs a rebuild (in
            // non-Static modes base.Update has already flagged it). The helper must not be filled
            // with mismatched data.
            if (vertices.Length != generatedMesh.vertices.Length)
            {
                return;
            }

            if (activeColor.Equals(color) && updateBehaviour == UpdateBehaviour.Static)
            {
                return;
            }

            activeColor = color;
            vertexHelper.Clear();

            for (int i = 0; i < vertices.Length; i++)
            {
                // Reuses the UVs already stored in the mesh and applies the current color to every
                // vertex.
                vertexHelper.AddVert(vertices[i], color, generatedMesh.uv[i]);
            }

            // Called for its side effect of adding the triangles to the cleared helper; the
            // returned array is not used.
            generateTriangles();

            vertexHelper.FillMesh(generatedMesh);
            canvasRenderer.SetMesh(generatedMesh);
            updateRectTransform();
        }

        protected virtual void OnDisable()
        {
            // Detaching the mesh and clearing the renderer stop the shape from drawing while
            // disabled. OnEnable reattaches both the mesh and the material.
            canvasRenderer.SetMesh(null);
            canvasRenderer.Clear();
        }

        protected virtual void OnEnable()
        {
            canvasRenderer.SetMesh(generatedMesh);

            if (material == null)
            {
                createMaterial();
            }

            canvasRenderer.SetMaterial(material, null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (material != null && (material.hideFlags & HideFlags.DontSave) != 0)
            {
                DestroyImmediate(material);
            }
        }

        private void createMaterial()
        {
            material = new Material(Shader.Find("UI/Default"));
            // DontSave is the flag that OnDestroy checks before it destroys this material.
            material.hideFlags = HideFlags.DontSave;
            material.name = GetType().Name + "_DefaultMaterial";
            canvasRenderer.SetMaterial(material, null);
        }

        #endregion


        #region VertexMesh generation

        public override Mesh createMesh()
        {
            // A fresh helper is needed before base.createMesh, whose generateUVs and
            // generateTriangles calls append to it.
            vertexHelper = new VertexHelper();

            var mesh = base.createMesh();

            // Create a mesh if available.
            if (vertexHelper.currentVertCount > 0)
            {
                // When a Static shape reuses a pooled mesh, generateUVs is never called and the
                // helper stays empty, so the shared mesh is left as it is.
                vertexHelper.FillMesh(mesh);
            }
            canvasRenderer.SetMesh(mesh);

            return mesh;
        }

        public override Vector2[] generateUVs()
        {
            Vector2[] uvs = new Vector2[this.vertices.Length];

            // Records the color baked in here, so Update can tell when color changes.
            activeColor = color;

            for (int i = 0; i < this.vertices.Length; i++)
            {
                if (i % 2 == 0)
                {
                    uvs[i] = new Vector2(0, 0);
                }
                else
                {
                    uvs[i] = new Vector2(1, 1);
                }

                // Updates UIVertex for later mesh creation.
                vertexHelper.AddVert(this.vertices[i], color, uvs[i]);
            }

            return uvs;
        }

        public override int[] generateTriangles()
        {
            int[] triangles = new int[3 * (this.vertices.Length - 2)];

            int firstPoint = 0;
            int secondPoint = 1;
            int thirdPoint = 2;

            for (int i = 0; i < triangles.Length; i += 3)
            {
                vertexHelper.AddTriangle(firstPoint, secondPoint, thirdPoint);
                secondPoint++;
                thirdPoint++;
            }

            return triangles;
        }

        #endregion


        protected virtual void updateRectTransform()
        {
            if (vertices == null)
            {
                return;
            }

            // Min and max start at the first vertex and widen over all vertices, and sizeDelta
            // becomes the size of the bounding box. Example: x from -50 to 50 and y from 0 to 20
            // give (100, 20).
            float yMax = vertices[0].y;
            float yMin = vertices[0].y;
            float xMax = vertices[0].x;
            float xMin = vertices[0].x;


            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].x > xMax)
                {
                    xMax = vertices[i].x;
                }

                if (vertices[i].y > yMax)
                {
                    yMax = vertices[i].y;
                }


                if (vertices[i].x < xMin)
                {
                    xMin = vertices[i].x;
                }

                if (vertices[i].y < yMin)
                {
                    yMin = vertices[i].y;
                }
            }

            float height = yMax - yMin;
            float width = xMax - xMin;

            Vector2 newDelta = new Vector2(width, height);
            GetComponent<RectTransform>().sizeDelta = newDelta;
        }
    }
}
