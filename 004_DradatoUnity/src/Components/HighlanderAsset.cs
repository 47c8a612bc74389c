using System;
using System.Collections.Generic;
using UnityEngine;
using Dradato.Unity.Model.Common;

namespace Dradato.Unity.Components {
	/// <summary>
	/// MonoBehaviour. Create this script component and add it to the GameObject you wish to be a Highlander.
	/// There can only be one, only the first HighlanderAsset of any new GameObject will remain alive. All 
	/// others will be destroyed immediately when calling Awake().
	/// </summary>
	[DisallowMultipleComponent]
	public class HighlanderAsset : MonoBehaviour {
		
		#region Abstract methods implementation
		
			private static List<string> theHighlands = new List<string>();
			
			protected virtual void Awake(){
				if(theHighlands==null){
					theHighlands = new List<string>();
				}
				if(theHighlands.Contains(this.gameObject.name)){
					Destroy(this.gameObject);
					return;
				}
				
				theHighlands.Add(this.gameObject.name);
			}
		#endregion
	}
}
