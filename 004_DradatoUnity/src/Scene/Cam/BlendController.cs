using UnityEngine;

namespace Dradato.Unity.Scene.Cam
{
	/// <summary>
	/// the scene's blend-in: it lasts blendTime seconds from the first frame
	/// the asset controllers wait until it is Ready before they animate
	/// </summary>
	public class BlendController : MonoBehaviour
	{
		protected static BlendController instance;
		public static BlendController Instance { get { return instance; } }
		[Tooltip("in seconds")]
		public float blendTime = 1f;
		protected float blendedTime;
		public bool Ready { get { return blendedTime >= blendTime; } }

		protected void Awake()
		{
			instance = this;
		}
		protected void Update()
		{
			blendedTime += Time.deltaTime;
		}
	}
}
