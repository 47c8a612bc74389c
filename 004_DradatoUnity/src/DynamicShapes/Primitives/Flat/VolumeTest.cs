/*
 * Flat-shape subclass that builds the same width-by-height rectangle as the flat rectangle shape
 * but labels its geometry as Volume.
 */
using Dradato.Unity.EditorAttributes;
using Dradato.Unity.CaldaNix;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Primitives.Flat
{
    public class VolumeTest : AbstractFlatShape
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
            base.Awake();

            // Set after base.Awake, where the flat base assigns Flat, so this value replaces it.
            // meshShape keeps its default.
            meshGeometry = VertexMeshGeometry.Volume;
            createMesh();
        }

        #endregion


        #region Vertex Data Generation...

        protected override void normalizeDimensions()
        {
            width = 1;
            height = 1;
        }

        public override Vector3[] calculateVertices()
        {
            vertices = CaldaNix.MathVertex.rectangle(width, height);
            return vertices;
        }

        #endregion
    }
}
