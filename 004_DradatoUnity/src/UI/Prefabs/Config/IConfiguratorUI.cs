/*
 * Declares save, reset and reset-to-system-defaults operations for a configuration UI.
 */
namespace Dradato.Unity.UI.Prefabs.Config
{
    public interface IConfiguratorUI 
    {
        void save();
        void reset();
        void resetToSystemDefaults();
    }
}
