/*
 * UI rectangle outline with a given width, height and thickness. An outline generator supplies the
 * vertices, and each consecutive vertex triplet becomes its own triangle in the vertex helper.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.UI
{
    [AddComponentMenu("Seven M/Dynamic Shapes/UI Rectangle Outline")]
    public class RectangleOutlineUI : AbstractUIShape
    {
        #region Inspector Fields

        [Header("UI Rectangle Outline:")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float width = 100;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float height = 100;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float thickness = 2;

        #endregion


        #region Unity Class Members

        protected override void Awake()
        {
            base.meshShape = VertexMeshShape.RectangleOutline;


            base.Awake();
            createMesh();
        }

        #endregion

        #region Vertex Mesh Generation...

        protected override void normalizeDimensions()
        {
            // Fixed outline dimensions for Static mode, applied by the base OnValidate when the
            // mode switches to Static.
            width = 20;
            height = 20;
            thickness = 2;
        }

        public override Vector3[] calculateVertices()
        {
            vertices = CaldaNix.MathVertex.rectangleOutLine(width, height, thickness);
            return vertices;
        }

        public override int[] generateTriangles()
        {
            // With no vertices yet, an empty array is returned; its length of zero passes the base
            // class's multiple-of-three check.
            if (vertices == null)
            {
                return new int[0];
            }

            // One triangle per vertex triplet: 24 vertices give 8 triangles, (0,1,2), (3,4,5) and
            // so on. Only the vertex helper receives the indices; the returned array stays all
            // zeros.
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
