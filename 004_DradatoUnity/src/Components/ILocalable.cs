/*
 * Declares one method that receives a locale code string to change language.
 */
namespace Dradato.Unity.Components
{
    public interface ILocalable
    {
        void changeLanguage(string localecode);
    }
}
