/*
 * Base for configuration panels: subclasses supply layout, save, reset and reset-to-defaults, and
 * keep the dirty flag that IsDirty reports.
 */
using UnityEngine;
using ZenmeTra.Logging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;

namespace Dradato.Unity.UI.Prefabs.Config
{
    public abstract class AbstractConfigPanel : MonoBehaviour, IConfiguratorUI
    {
        // Properties:
        public bool IsDirty { get { return isDirty; } }

        // Protected Variables:       
        protected bool isDirty = false;

        // Methods:
        protected abstract void layout();

        public abstract void save();

        public abstract void reset();

        public abstract void resetToSystemDefaults();


        protected virtual void OnValidate()
        {
            // OnValidate runs in the editor whenever inspector values change, so layout must cope
            // with being called at edit time.
            layout();
        }
    }

}
