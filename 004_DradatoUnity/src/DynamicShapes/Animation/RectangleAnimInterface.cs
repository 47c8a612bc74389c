/*
 * Exposes the four corners of a rectangle vertex mesh as inspector handles and maps each corner to
 * its slot in the mesh's four-element vertex array. The requirements set in the static constructor
 * let the base class accept either a flat or a UI rectangle. Corner values are read from the array
 * when the mesh is rebuilt or enabled. They are written back into the same array while the mesh is
 * in Vertices mode.
 */
using UnityEngine;

namespace Dradato.Unity.DynamicShapes.Animation
{
    public class RectangleAnimInterface : AbstractVertextAnimInterface
    {
        /// <summary>
        /// Upper left point with initial handle point.
        /// </summary>
        [Header("Vertex Animation Handlers:")]
        public Vector3 upperLeft;

        /// <summary>
        /// Upper right point with initial handle point.
        /// </summary>
        public Vector3 upperRight;

        /// <summary>
        /// Lower right point with initial handle.
        /// </summary>
        public Vector3 lowerRight;

        /// <summary>
        /// Lower left point with initial handle.
        /// </summary>
        public Vector3 lowerLeft;

        private int idxUpperLeft = -1;
        private int idxUpperRight = -1;
        private int idxLowerLeft = -1;
        private int idxLowerRight = -1;

        static RectangleAnimInterface()
        {
            requiredGeometry = VertexMeshGeometry.Flat | VertexMeshGeometry.UI;
            requiredShape = VertexMeshShape.Rectangle;
        }


        #region Unity Class Members

        protected override void Awake()
        {
            base.Awake();
            // Flat and UI rectangles store their corners in different orders, so the slot indices
            // are chosen from the exact geometry value. base.Awake must run first because it fills
            // vertexMesh.
            if (vertexMesh.meshGeometry == VertexMeshGeometry.Flat)
            {
                idxLowerRight = 0;
                idxLowerLeft = 1;
                idxUpperLeft = 2;
                idxUpperRight = 3;
            }
            else if (vertexMesh.meshGeometry == VertexMeshGeometry.UI)
            {
                idxLowerRight = 1;
                idxLowerLeft = 0;
                idxUpperLeft = 3;
                idxUpperRight = 2;
            }
        }

        #endregion


        #region AbstractVertextAnimInterface

        /// <summary>
        /// Update the animation interface from the <see cref="AbstractVertexMesh"/> vertices.
        /// </summary>
        public override void updateFromMesh()
        {
            // Only a four-vertex array is treated as a rectangle; for any other array the handles
            // keep their current values.
            if (vertexMesh.vertices == null || vertexMesh.vertices.Length != 4)
            {
                return;
            }

            lowerRight = vertexMesh.vertices[idxLowerRight];
            lowerLeft = vertexMesh.vertices[idxLowerLeft];
            upperLeft = vertexMesh.vertices[idxUpperLeft];
            upperRight = vertexMesh.vertices[idxUpperRight];
        }

        protected override void updateFromMe()
        {
            if (vertexMesh.vertices == null || vertexMesh.vertices.Length != 4)
            {
                return;
            }

            // This writes into the mesh component's array in place and does not touch the Mesh.
            // The mesh component's Update then copies the array into the generated mesh.
            vertexMesh.vertices[idxLowerRight] = lowerRight;
            vertexMesh.vertices[idxLowerLeft] = lowerLeft;
            vertexMesh.vertices[idxUpperLeft] = upperLeft;
            vertexMesh.vertices[idxUpperRight] = upperRight;
        }

        #endregion
    }
}
