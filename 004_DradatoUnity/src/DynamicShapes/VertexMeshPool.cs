using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dradato.Unity.DynamicShapes
{
    /// <summary>
    /// A static pool of all meshes created via the custom API. Meshes in the pool will not be duplicated or rebuilt.
    /// </summary>
    [ExecuteInEditMode]
    public class VertexMeshPool : MonoBehaviour
    {

        #region Unity Class Members

        protected void Awake()
        {
        }

        protected void Update()
        {
        }

        #endregion


        [Serializable]
        public struct MeshPoolReference
        {
            public int meshID;
            public bool isShared;
            public Mesh mesh;
            public VertexMeshGeometry meshGeometry;
            public Type classType;
            public int referenceCount;
        }

        #region Pool

        private static volatile Dictionary<int, MeshPoolReference> thePool;

        private static bool poolChanged;

        public static Dictionary<int, MeshPoolReference> PoolDictionary
        {
            get { return thePool; }
        }

        public static List<MeshPoolReference> PoolReferences
        {
            get { return thePool.Values.ToList(); }
        }

        static VertexMeshPool()
        {
            if (thePool == null)
            {
                thePool = new Dictionary<int, MeshPoolReference>();
            }
        }

        private static MeshPoolReference createNew(AbstractVertexMesh vertexMesh)
        {
            MeshPoolReference reference = new MeshPoolReference();
            reference.meshID = vertexMesh.generatedMesh.GetInstanceID();
            reference.meshGeometry = vertexMesh.meshGeometry;
            reference.mesh = vertexMesh.generatedMesh;
            reference.referenceCount = 1;
            reference.classType = vertexMesh.GetType();

            reference.isShared = vertexMesh.updateBehaviour == UpdateBehaviour.Static;

            thePool.Add(reference.meshID, reference);

            return reference;
        }

        public static MeshPoolReference? find(AbstractVertexMesh vertexMesh)
        {
            List<MeshPoolReference> poolReferences = PoolReferences;

            for (int i = 0; i < poolReferences.Count; i++)
            {
                MeshPoolReference reference = poolReferences[i];

                if (reference.classType == vertexMesh.GetType() &&
                    vertexMesh.updateBehaviour == UpdateBehaviour.Static && reference.isShared)
                {
                    return reference;
                }
            }

            return null;
        }

        /// <summary>
        /// Add the vertex mesh to the pool. If it is the first instance of this intended
        /// shared mesh, the reference is returned and it is added to the pool.
        /// </summary>
        public static MeshPoolReference add(AbstractVertexMesh vertexMesh)
        {
            poolChanged = true;

            if (vertexMesh.updateBehaviour == UpdateBehaviour.Static)
            {
                MeshPoolReference reference;
                int meshID = vertexMesh.generatedMesh.GetInstanceID();

                if (thePool.ContainsKey(meshID))
                {
                    reference = thePool[meshID];
                    reference.referenceCount++;
                    // Update the entry.
                    thePool[meshID] = reference;

                    return reference;
                }
            }


            return createNew(vertexMesh);
        }

        /// <summary>
        /// Remove the <see cref="AbstractVertexMesh"/>.
        /// </summary>
        /// <returns>True, if the mesh is no longer referenced and can be destroyed.</returns>
        public static bool remove(AbstractVertexMesh vertexMesh)
        {
            if (vertexMesh.generatedMesh == null)
            {
                return false;
            }

            int meshID = vertexMesh.generatedMesh.GetInstanceID();
            poolChanged = true;

            if (!thePool.ContainsKey(meshID))
            {
                return false;
            }

            MeshPoolReference reference = thePool[meshID];

            if (reference.isShared)
            {
                reference.referenceCount--;

                // Still referenced by other instances, only update the reference and do not destroy the mesh.
                thePool[meshID] = reference;

                if (reference.referenceCount > 0)
                {
                    return false;
                }
            }

            // Remove the mesh from the pool.
            thePool.Remove(meshID);

            return true;
        }

        /// <summary>
        /// Destroys all shared meshes in the pool.
        /// </summary>
        public static void destroy()
        {
            List<MeshPoolReference> poolCopy = PoolReferences;
            poolChanged = true;

            // Clear also removes the mesh reference so they are no able to get destroyed by the garbage collector.
            // Thus, we have to destroy manually.
            foreach (var meshReference in poolCopy)
            {
                Destroy(meshReference.mesh);
            }


            thePool.Clear();
        }

        #endregion
    }
}
