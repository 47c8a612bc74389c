/*
 * Flat rectangle mesh built from width and height by a rectangle generator. meshShape is set
 * before base.Awake, and the mesh is created right after it.
 */
using Dradato.Unity.EditorAttributes;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.Flat
{
    [AddComponentMenu("Seven M/Dynamic Shapes/RectangleShape")]
    public class RectangleShape : AbstractFlatShape
    {
        #region Inspector Fields

        [Header("Rectangle Shape:")]
        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float width = 1;

        [ReadOnlyInspector("updateBehaviour", "Shape")]
        public float height = 1;

        #endregion


        #region Unity Class Members

        protected override void Awake()
        {
            meshShape = VertexMeshShape.Rectangle;

            // Generate the default shape if available.
            // e.g. static shapes or dynamic with shape update behaviour
            base.Awake();
            // Runs on every Awake, in edit mode too because the base class runs in edit mode. In
            // Static mode it reuses a pooled mesh of this class when one exists.
            createMesh();
        }

        #endregion

        #region Vertex Mesh Generation...

        protected override void normalizeDimensions()
        {
            // Fixed dimensions for Static mode, applied by the base OnValidate when the update
            // mode switches to Static.
            width = 1;
            height = 1;
        }

        public override Vector3[] calculateVertices()
        {
            // Also stored in vertices, which the UV and triangle generators read.
            vertices = CaldaNix.MathVertex.rectangle(width, height);
            return vertices;
        }

        #endregion
    }
}
