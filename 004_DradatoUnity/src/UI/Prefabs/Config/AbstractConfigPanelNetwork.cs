/*
 * Network panels share AbstractConfigPanel's contract and add nothing.
 */
using UnityEngine;
using ZenmeTra.Logging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;

namespace Dradato.Unity.UI.Prefabs.Config {
	public abstract class AbstractConfigPanelNetwork : AbstractConfigPanel
	{
		
	}

}
