/*
 * UI filled rectangle built from width and height by the rectangle generator, drawn through the
 * canvas renderer with the UI base class's fan triangulation.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.UI
{
    [AddComponentMenu("Seven M/Dynamic Shapes/UI RectangleShape")]
    public class RectangleShapeUI : AbstractUIShape
    {
        #region Inspector Fields

        [Header("UI Rectangle Shape:")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float width = 100;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float height = 100;

        #endregion


        #region Unity Class Members

        protected override void Awake()
        {
            base.meshShape = VertexMeshShape.Rectangle;

            // Generate the default shape if available.
            // e.g. static shapes or dynamic with shape update behaviour
            base.Awake();
            // Creates the mesh right after base.Awake has set the UI geometry and the canvas
            // renderer, both of which createMesh uses.
            createMesh();
        }

        #endregion

        #region Vertex Mesh Generation...

        protected override void normalizeDimensions()
        {
            // Fixed 20 by 20 size for Static mode, applied by the base OnValidate when the mode
            // switches to Static.
            width = 20;
            height = 20;
        }

        public override Vector3[] calculateVertices()
        {
            // Also stored in vertices, which the UI base reads for the helper fill and the bounds
            // that drive sizeDelta.
            vertices = CaldaNix.MathVertex.rectangle(width, height);
            return vertices;
        }

        #endregion
    }
}
