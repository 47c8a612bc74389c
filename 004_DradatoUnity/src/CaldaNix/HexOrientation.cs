/*
 * Lists two hex orientations, Flat and Pointy, for code that chooses between them.
 */
namespace Dradato.Unity.CaldaNix
{
    public enum HexOrientation
    { 
        Flat,
        Pointy
    }
}
