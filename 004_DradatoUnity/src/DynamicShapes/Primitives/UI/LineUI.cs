/*
 * UI line drawn as a four-vertex quad of the given thickness between two points, offset on both
 * sides along the line's perpendicular.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.UI
{
    [AddComponentMenu("Seven M/Dynamic Shapes/UI Line")]
    public class LineUI : AbstractUIShape
    {
        #region Inspector Fields

        [Header("UI Line:")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public Vector3 pointOne = new Vector3(0, 0, 0);

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public Vector3 pointTwo = new Vector3(0, 100, 0);

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float thickness = 2;

        #endregion


        #region Unity Class Members

        protected override void Awake()
        {
            base.meshShape = VertexMeshShape.Line;

            base.Awake();
            createMesh();
        }

        #endregion

        #region Vertex mesh generation

        protected override void normalizeDimensions()
        {
            pointOne = new Vector3(0, 0);
            pointTwo = new Vector3(0, 100);
            thickness = 2;
        }

        public override Vector3[] calculateVertices()
        {
            // Crossing the line direction with +Z gives its perpendicular in the XY plane.
            // Example: pointOne (0,0,0) and pointTwo (0,100,0) give (100,0,0), which normalizes to
            // (1,0,0), so a thickness of 2 gives corners (1,0), (-1,0), (-1,100) and (1,100).
            Vector3 direction = Vector3.Cross((pointTwo - pointOne), Vector3.forward);
            // If the two points coincide, the cross product is zero and Normalize leaves a zero
            // vector, so all four vertices fall on the points.
            direction.Normalize();
            vertices = new Vector3[4];

            vertices[0] = (thickness * 0.5f * direction) + pointOne;
            vertices[1] = (-thickness * 0.5f * direction) + pointOne;
            // Slots 2 and 3 are filled crosswise so that 0-1-2-3 walks around the quad, which the
            // fan triangles (0,1,2) and (0,2,3) need.
            vertices[3] = (thickness * 0.5f * direction) + pointTwo;
            vertices[2] = (-thickness * 0.5f * direction) + pointTwo;

            return vertices;
        }

        #endregion
    }
}
