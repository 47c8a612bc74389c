using UnityEngine;
using ZenmeTra.Logging;
using Dradato.Framework;
using Dradato.Framework.Events;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;
using ZenmeTra.Collections;
using Dradato.Unity.UI.Prefabs.Fields;

namespace Dradato.Unity.UI.Prefabs.Config {
	public abstract class AbstractConfigPanelNetwork : AbstractConfigPanel
	{
		
	}

}
