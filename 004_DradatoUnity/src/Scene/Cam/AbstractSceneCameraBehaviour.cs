using UnityEngine;

namespace Dradato.Unity.Scene.Cam
{
	/// <summary>
	/// scene camera that the asset controllers zoom
	/// </summary>
	public abstract class AbstractSceneCameraBehaviour : MonoBehaviour
	{
		/// <summary>
		/// moves the camera to the given distance
		/// </summary>
		public abstract bool zoom(float dist);
		/// <summary>
		/// sets the field of view of the camera
		/// </summary>
		public abstract bool zoomFoV(float fieldOfView);
	}
}
