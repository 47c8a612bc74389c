using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DradatoApplicationLogger = ZenmeTra.Logging.ApplicationLogger;
using UnityLogger = Dradato.Unity.Debugging.UnityLogger;

namespace Dradato.Unity.Components
{
	/// <summary>
	/// Component that switches the material of all attached Renderers
	/// dynamicly without touching the state of the original
	/// demanded material
	/// </summary>
	public class MaterialSwitcher : MonoBehaviour
	{
		#region enums
		/// <summary>
		/// Different MaterialStates the materials can have
		/// </summary>
		public enum MaterialState
		{
			Original,
			Alternate
		}
		#endregion
		#region consts
		protected const string ALL_IN_ONE_REPLACE = "replaceallinone";
		#endregion
		#region members
		#region protected
		protected bool initFinished = false;
		protected MaterialState materialState = MaterialState.Original;
		protected MaterialState nextState = MaterialState.Original;
		protected Dictionary<string, Material[]> alternateMaterials = new Dictionary<string, Material[]> ();
		protected Dictionary<string, Material[]> originalMaterials = new Dictionary<string, Material[]> ();
		#endregion
		#endregion
		#region properties
		/// <summary>
		/// Query the actual state of the <see cref="MaterialSwitcher"/>
		/// </summary>
		public MaterialState State {
			get { return this.materialState; }
		}

		/// <summary>
		/// Controls the current alternative materials for this
		/// <see cref="MaterialSwitcher"/>
		/// </summary>
		public Dictionary<string, Material[]> AlternateMaterials {
			get {
				return this.alternateMaterials;
			}
			set {
				this.alternateMaterials = value;
			}
		}
		#endregion
		#region methods
		#region unity
		/// <summary>
		/// <see cref="MonoBehaviour.Awake()"/> - Method is called once before the start of
		/// the <see cref="MaterialSwitcher"/>-Gameobject
		/// </summary>
		protected virtual void Awake ()
		{
			this.init ();
		}

		/// <summary>
		/// <see cref="MonoBehaviour.LateUpdate()"/> - Method is called on every frame after
		/// every Updatemethod-call on the <see cref="MaterialSwitcher"/>-Gameobject.
		/// Here we will switch the Materials dynamically
		/// </summary>
		protected virtual void LateUpdate ()
		{
			// The desired State is already the acutal state
			if (this.nextState == this.materialState)
				return;
			
			// The List of Materials that is assigned to the MaterialState
			Dictionary<string, Material[]> assignedMaterials = null;

			bool allInOne = false;

			if (this.nextState == MaterialState.Alternate) {
				assignedMaterials = this.alternateMaterials;

				if (assignedMaterials.ContainsKey (ALL_IN_ONE_REPLACE)) {
					allInOne = true;
				}
			} else if (this.nextState == MaterialState.Original)
				assignedMaterials = originalMaterials;

			// Get all Renderers on the gameobject and its children
			var renderers = this.gameObject.GetComponentsInChildren<Renderer> ();

			// Iterate all renderers ... 
			foreach (Renderer r in renderers) {
				Material[] mats;
				if(allInOne) {
					mats = assignedMaterials[MaterialSwitcher.ALL_IN_ONE_REPLACE];
				} else {
					if(!assignedMaterials.TryGetValue(r.name, out mats) || mats == null) {
						DradatoApplicationLogger.Instance.error ("MaterialSwitcher - No Material for " + r.name + " found !");
						continue;
					}
				}

				r.materials = mats;
			}

			DradatoApplicationLogger.Instance.debug ("MaterialSwitcher - switched to: " + this.nextState.ToString ());

			// Set current state to the desired state - we are done
			this.materialState = nextState;
		}

		/// <summary>
		/// Method to create the lists of <see cref="Material"/>s
		/// </summary>
		protected virtual void init ()
		{
		}
		#endregion

		/// <summary>
		/// Method to get all attached materials for all Renderers
		/// 
		/// <seealso cref="MaterialSwitcher.MaterialState"/>
		/// </summary>
		public IEnumerator scanMaterials ()
		{
			this.init ();

			bool allInOne = false;
			if (this.alternateMaterials.ContainsKey (ALL_IN_ONE_REPLACE)) {
				allInOne = true;
			}

			// Get all Renderers on the gameobject and its children
			var renderers = this.gameObject.GetComponentsInChildren<Renderer> ();
			foreach (Renderer r in renderers) {
				if (this.originalMaterials.ContainsKey (r.name)) {
					var stored = this.originalMaterials [r.name].Length;
					var fresh = r.materials.Length;
					if (stored != fresh) {
						string warningMessage = "MaterialSwitcher - Dublicate Renderer Name: " + r.name 
						                        + " with different material setup. (" + stored + " != " + fresh + ")" + Environment.NewLine;
						warningMessage += "Already stored: ";
						foreach (var m in this.originalMaterials[r.name]) {
							warningMessage += m.name + ",";
						}
						warningMessage += Environment.NewLine + "Current Renderer: ";
						foreach (var m in r.materials) {
							warningMessage += m.name + ",";
						}
						DradatoApplicationLogger.Instance.warning (warningMessage);
					}
				} else {
					this.originalMaterials.Add (r.name, r.materials);
					if(!allInOne)
						this.alternateMaterials.Add (r.name, null);

					// Yield once for every added renderer
					yield return true;
				}
			}
		}

		/// <summary>
		/// Method to get all names of all assigned materials
		/// </summary>
		/// <returns>The current <see cref="Material"/> names.</returns>
        public List<string> getCurrentMaterialNames ()
		{
			List<string> result = new List<string>();
			// Get all Renderers on the gameobject and its children
			var renderers = this.gameObject.GetComponentsInChildren<Renderer> ();
			
			foreach (Renderer r in renderers) {
                foreach (Material m in r.materials) {
                    result.Add(m.name);
                }
			}

            return result;
		}

		/// <summary>
		/// Method to find Material by Name
		/// </summary>
		/// <returns>Material with the given name, null if not found.</returns>
		/// <param name="name">Material-Name to search for.</param>
		public Material getMaterialByName (string name)
		{
			// Get all Renderers on the gameobject and its children
			var renderers = this.gameObject.GetComponentsInChildren<Renderer> ();
			
			foreach (Renderer r in renderers) {
                foreach (Material m in r.materials) {
                    if (m.name.Equals(name))
                        return m;
                }
			}

            return null;
		}

		/// <summary>
		/// Method to switch materials
		/// 
		/// <seealso cref="MaterialSwitcher.MaterialState"/>
		/// </summary>
		/// <param name="newstate">The new Materialstate</param>
		public void switchMaterials (MaterialState newstate)
		{
			this.nextState = newstate;
		}

		/// <summary>
		/// Method to give each Renderer the same alternate material
		/// </summary>
		/// <param name="m">The materials to assign to every Renderer.</param>
		public void assignSingleAlternateMaterial(Material[] m) {
			if (!this.alternateMaterials.ContainsKey (ALL_IN_ONE_REPLACE))
				this.alternateMaterials.Add (ALL_IN_ONE_REPLACE, m);
			else
				this.alternateMaterials [ALL_IN_ONE_REPLACE] = m;
		}
		#endregion
	}
}
