/*
 * Declares a pair of methods for reaching and stopping a teaser timeout.
 */
namespace Dradato.Unity.Components
{
    public interface ITeaserTimeout 
    {
        void teaserTimeoutReached();
        void teaserTimeoutStop();
    }
}
