/*
 * Base for a single configuration row that setup binds to one named parameter of an
 * AbstractParametrizableClass; subclasses provide save and both resets and keep the dirty flag.
 */
using UnityEngine;

using ZenmeTra.Logging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;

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
