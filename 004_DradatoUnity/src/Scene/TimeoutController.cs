using Dradato.Unity.Components;
using System.Linq;
using UnityEngine;
using ZenmeTra.XML.Config;

namespace Dradato.Unity.Scene
{
	/// <summary>
	/// counts the seconds without input (keys, mouse buttons, mouse moves, wheel, touches)
	/// at the config's idle timeout isIdleTriggered is set and the scene's IIdleTimeout components are told,
	/// at the teaser timeout the ITeaserTimeout ones; the next input starts the count anew and stops both
	/// a timeout of 0 or less never triggers
	/// </summary>
	public class TimeoutController : MonoBehaviour
	{
		public bool isIdleTriggered;
		public bool isTeaserTriggered;
		[Tooltip("seconds without input")]
		public float idleTime;
		protected Vector3 lastMousePosition;

		protected void Start()
		{
			lastMousePosition = Input.mousePosition;
		}
		protected void Update()
		{
			bool input = Input.anyKey || Input.touchCount > 0 || Input.GetAxis("Mouse ScrollWheel") != 0 || Input.mousePosition != lastMousePosition;
			lastMousePosition = Input.mousePosition;
			if (input)
			{
				idleTime = 0;
				if (isIdleTriggered)
				{
					isIdleTriggered = false;
					foreach (IIdleTimeout component in FindObjectsOfType<MonoBehaviour>().OfType<IIdleTimeout>()) component.idleTimeoutStop();
				}
				if (isTeaserTriggered)
				{
					isTeaserTriggered = false;
					foreach (ITeaserTimeout component in FindObjectsOfType<MonoBehaviour>().OfType<ITeaserTimeout>()) component.teaserTimeoutStop();
				}
				return;
			}
			idleTime += Time.deltaTime;
			NodeConfig config = XMLConfig.Instance.UserConfig;
			if (!isIdleTriggered && config.IdleTimeout > 0 && idleTime >= config.IdleTimeout)
			{
				isIdleTriggered = true;
				foreach (IIdleTimeout component in FindObjectsOfType<MonoBehaviour>().OfType<IIdleTimeout>()) component.idleTimeoutReached();
			}
			if (!isTeaserTriggered && config.TeaserTimeout > 0 && idleTime >= config.TeaserTimeout)
			{
				isTeaserTriggered = true;
				foreach (ITeaserTimeout component in FindObjectsOfType<MonoBehaviour>().OfType<ITeaserTimeout>()) component.teaserTimeoutReached();
			}
		}
	}
}
