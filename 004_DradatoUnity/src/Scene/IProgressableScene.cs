/*
 * Declares one method taking any number of progress message strings.
 */
namespace Dradato.Unity.Scene
{
    public interface IProgressableScene
    {
        void showProgress(params string[] progressMessage);
    }
}
