using System;

namespace Dradato.Unity.DynamicShapes
{
    /// <summary>
    /// Flags; may be combined.
    /// <br />
    /// None = 0,<br />
    /// Static = 1,<br />
    /// Vertices = 2,<br />
    /// Shape = 4
    /// </summary>
    [Flags]
    public enum UpdateBehaviour
    {
        None = 0,
        Static = 1,
        Vertices = 2,
        Shape = 4
    }
}
