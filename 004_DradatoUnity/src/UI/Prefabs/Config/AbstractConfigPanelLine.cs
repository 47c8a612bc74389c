using UnityEngine;

using ZenmeTra.Logging;
using Dradato.Framework;
using Dradato.Framework.Events;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;
using ZenmeTra.Collections;
using Dradato.Unity.UI.Prefabs.Fields;

namespace Dradato.Unity.UI.Prefabs.Config
{
    // Basis:

    public abstract class AbstractConfigPanelLine : MonoBehaviour, IConfiguratorUI
    {
        // Properties
        public bool IsDirty { get { return isDirty; } }

        // Protected Variables:
        protected bool isDirty = false;

        // Methods:
        public abstract void setup(AbstractParametrizableClass paramClass, string paramname);
        public abstract void save();
        public abstract void reset();
        public abstract void resetToSystemDefaults();
    }
}
