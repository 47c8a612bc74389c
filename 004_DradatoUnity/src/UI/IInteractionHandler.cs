/*
 * Declares a single method that triggers an interaction.
 */
namespace Dradato.Unity.UI
{
    public interface IInteractionHandler
    {
        void triggerInteraction();
    }
}
