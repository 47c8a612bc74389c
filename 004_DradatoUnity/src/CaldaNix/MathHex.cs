/*
 * Declares an empty class with no members and no behaviour.
 */
namespace Dradato.Unity.CaldaNix {
    public class MathHex {

    }
}
