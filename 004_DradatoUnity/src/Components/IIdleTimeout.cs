/*
 * Declares a pair of methods for reaching and stopping an idle timeout.
 */
namespace Dradato.Unity.Components
{
    public interface IIdleTimeout
    {
        void idleTimeoutReached();
        void idleTimeoutStop();
    }
}
