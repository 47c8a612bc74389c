namespace Dradato.Unity.UI
{
    /// <summary>
    /// Basic UI element interface
    /// Interface for all popup prefabs.
    /// </summary>
    public interface IStaticUIElement
    {
        void show();
        void hide();
    }
}
