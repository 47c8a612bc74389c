/*
 * Links a vertex-mesh component on the same object to a set of editable handle values, in both
 * directions. Awake looks up the mesh and decides once whether its geometry and shape suit this
 * interface, and every later hook does nothing when they don't. Start and OnEnable read values
 * from the mesh through updateFromMesh. OnValidate and Update write them back through
 * updateFromMe, but only in the Vertices update mode, where the mesh copies its vertex array into
 * the generated mesh each frame instead of recalculating it.
 */
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Animation
{
    [RequireComponent(typeof(AbstractVertexMesh))]
    [ExecuteInEditMode, DisallowMultipleComponent]
    public abstract class AbstractVertextAnimInterface : MonoBehaviour
    {
        private bool geometryFits = true;

        #region Protected member fields

        protected AbstractVertexMesh vertexMesh = null;
        /// <summary>
        /// These fields are static, so every subclass shares one value. A subclass sets them in its
        /// static constructor, which C# runs before any instance exists and so before Awake reads
        /// them.
        /// </summary>
        protected static VertexMeshGeometry requiredGeometry = default;
        protected static VertexMeshShape requiredShape = default;

        #endregion
        public bool GeometryFits => geometryFits;

        /// <summary>
        /// The geometry that is required to fit on the set of properties.
        /// </summary>
        public VertexMeshGeometry RequiredGeometry => requiredGeometry;

        /// <summary>
        /// The type of vertex-object this is suited for.
        /// </summary>
        public VertexMeshShape RequiredShape => requiredShape;


        #region Unity Class Members

        protected virtual void Awake()
        {
            hideFlags = HideFlags.None;
            vertexMesh = GetComponent<AbstractVertexMesh>();

            if (vertexMesh == null)
            {
                geometryFits = false;
                return;
            }

            // The geometry test intersects flags, so the mesh fits if it has any of the required
            // geometry bits, while the shape must match exactly. Example: a requirement of Flat |
            // UI accepts a mesh whose geometry is Flat.
            if ((vertexMesh.meshGeometry & requiredGeometry) == 0 || vertexMesh.meshShape != requiredShape)
            {
                geometryFits = false;
            }
        }

        protected void Start()
        {
            if (geometryFits)
            {
                updateFromMesh();
            }
        }

        protected void OnEnable()
        {
            if (geometryFits)
            {
                updateFromMesh();
            }
        }

        protected void OnValidate()
        {
            // Unlike Update, this checks vertexMesh for null, because OnValidate can run in the
            // editor before Awake has filled it.
            if (vertexMesh != null && vertexMesh.updateBehaviour == UpdateBehaviour.Vertices && geometryFits)
            {
                updateFromMe();
            }
        }

        protected void Update()
        {
            if (vertexMesh.updateBehaviour == UpdateBehaviour.Vertices && geometryFits)
            {
                updateFromMe();
            }
        }

        #endregion


        #region AbstractVertextAnimInterface

        /// <summary>
        /// Updates the animation interface from the current <see cref="AbstractVertexMesh"/>.
        /// </summary>
        public abstract void updateFromMesh();

        /// <summary>
        /// Update the <see cref="AbstractVertexMesh"/> with the current animation interface.
        /// </summary>
        protected abstract void updateFromMe();

        #endregion
    }
}
