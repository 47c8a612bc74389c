/*
 * UI circle or arc drawn through the canvas renderer. Its vertices come from the circle generator
 * and are triangulated by the UI base class as a fan from the first vertex.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.UI
{
    [AddComponentMenu("Seven M/Dynamic Shapes/UI CircleShape")]
    public class CircleShapeUI : AbstractUIShape
    {
        #region Inspector Fields

        [Header("UI Circle Shape:")]
        [Range(12, 360)]
        [Tooltip("Number of segments the radius has.")]
        public int segments = 36;

        [Range(1, 360)]
        [Tooltip("360° = full circle")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float degrees = 360f;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float radius = 50f;

        #endregion
        private int lastSegments;


        #region Unity Class Members

        protected override void Awake()
        {
            // The segment count is captured here so OnValidate can detect a change, and meshShape
            // is set before createMesh needs it.
            lastSegments = segments;
            base.meshShape = VertexMeshShape.Circle;

            base.Awake();
            createMesh();
        }

        protected override void OnValidate()
        {
            if (lastSegments != segments)
            {
                // A different segment count means a different vertex count, which requires a
                // rebuild instead of an in-place vertex update.
                meshGeometryChanged = true;
            }
        }

        #endregion

        #region Vertex mesh generation

        protected override void normalizeDimensions()
        {
            radius = 50;
            degrees = 360f;
        }

        public override Vector3[] calculateVertices()
        {
            // Stored in vertices too, since the UI base reads that field to fill the vertex helper
            // and build the fan triangles.
            vertices = CaldaNix.MathVertex.circle(radius, segments, degrees);
            return vertices;
        }

        #endregion
    }
}
