/*
 * UI outline of a circle or arc with a given thickness. An outline generator supplies the
 * vertices, and instead of the base fan every three consecutive vertices form a triangle of their
 * own.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.UI
{
    [AddComponentMenu("Seven M/Dynamic Shapes/UI Circle Outline")]
    public class CircleOutlineUI : AbstractUIShape
    {
        #region Inspector Fields

        [Header("UI Circle Outline:")]
        [Range(12, 360)]
        [Tooltip("Number of segments the radius has.")]
        public int segments = 36;

        [Range(1, 360)]
        [Tooltip("360° = full circle")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float degrees = 360f;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float radius = 50f;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float thickness = 2f;

        #endregion

        private int lastSegments;


        #region Unity Class Members

        protected override void Awake()
        {
            // The segment count is captured at start so OnValidate can detect a change. meshShape
            // must be set before createMesh runs.
            lastSegments = segments;
            base.meshShape = VertexMeshShape.CircleOutline;

            base.Awake();
            createMesh();
        }

        protected override void OnValidate()
        {
            if (lastSegments != segments)
            {
                // A new segment count changes the vertex count, which the base Update cannot copy
                // in place, so a rebuild is flagged.
                meshGeometryChanged = true;
            }
        }

        #endregion

        #region Vertex mesh generation

        protected override void normalizeDimensions()
        {
            radius = 50;
            degrees = 360f;
            thickness = 2;
        }

        public override Vector3[] calculateVertices()
        {
            vertices = CaldaNix.MathVertex.circleOutline(radius, segments, degrees, thickness);
            return vertices;
        }

        public override int[] generateTriangles()
        {
            // One triangle per vertex triplet: 36 vertices give 12 triangles, (0,1,2), (3,4,5) and
            // so on. The indices go only to the vertex helper, which fills the mesh, and the
            // returned array is left all zeros.
            int[] triangles = new int[vertices.Length / 3];

            int firstPoint = 0;
            int secondPoint = 1;
            int thirdPoint = 2;

            for (int i = 0; i < triangles.Length; i++)
            {
                vertexHelper.AddTriangle(firstPoint, secondPoint, thirdPoint);

                firstPoint += 3;
                secondPoint += 3;
                thirdPoint += 3;
            }

            return triangles;
        }

        #endregion
    }
}
