/*
 * Links a scene object to the model asset it was created from. It keeps the asset node, its source
 * prefab and its file path, and mirrors identifying data into serialized fields that the inspector
 * shows read-only. It can also snapshot the object's current transform into the preserved
 * position, rotation and scale fields.
 */
using System;
using UnityEngine;
using Dradato.Unity.Model.Common;
using Dradato.Unity.EditorAttributes;

namespace Dradato.Unity.Components {
	[DisallowMultipleComponent]
	public class AssetModelViewLinkerNew : MonoBehaviour {
	
		
		protected NodeAsset asset;
        protected UnityEngine.Object originalPrefab;

        [HeaderAttribute("Asset:")]
        [ReadOnlyInspectorAttribute]
        [SerializeField] 
		protected string assetName;
		[ReadOnlyInspectorAttribute]
		[SerializeField]
		protected AssetType assetType;
		[ReadOnlyInspectorAttribute]
		[SerializeField]
		protected string assetSubType;
		[ReadOnlyInspectorAttribute]
		[SerializeField]
		protected string filePath;
		[ReadOnlyInspectorAttribute]
		[SerializeField]
		protected string SMId;

		[HeaderAttribute("Environment:")]
		[ReadOnlyInspectorAttribute]
		[SerializeField]
		protected string containerName;
		
		public UnityEngine.Object OriginalPrefab {
			set{ this.originalPrefab = value;	}
			get{ return this.originalPrefab;	}
		}

		public NodeAsset Asset {
			// The value must not be null, because its SMId, Type and SubType are copied into the
			// inspector fields at once; assetName and filePath are not touched here.
			set{
				this.asset = value;
				this.SMId = asset.SMId;
				this.assetType = asset.Type;
				this.assetSubType = asset.SubType;
			}
			get{ return this.asset;	}
		}
			
		public string AssetName {
			set{	this.assetName = value;	}
			get{ return this.assetName;	}
		}
			
		public string FilePath {
			set{	this.filePath = value;	}
			get{ return this.filePath;	}
		}


		public void preserveTransform() {
			this.position = gameObject.transform.position;
			// Rotation is stored as Euler angles in degrees; position is in world space while
			// scale is local.
			this.rotation = gameObject.transform.rotation.eulerAngles;
			this.scale = gameObject.transform.localScale;
		}

		[HeaderAttribute("Preserved Asset Transform:")]
		[ReadOnlyInspectorAttribute]
		[VectorCopyPasteInspectorAttribute("0")]
		public Vector3 position = Vector3.zero;
		[ReadOnlyInspectorAttribute]
		[VectorCopyPasteInspectorAttribute("0")]
		public Vector3 rotation = Vector3.zero;
		[ReadOnlyInspectorAttribute]
		[VectorCopyPasteInspectorAttribute("1")]
		public Vector3 scale = Vector3.one;

	}

}
