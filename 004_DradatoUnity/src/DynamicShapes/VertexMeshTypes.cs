using System;

namespace Dradato.Unity.DynamicShapes
{
    /// <summary>
    /// Flags; may be combined.
    /// <br />
    /// None = 0,<br />
    /// Flat = 1,<br />
    /// Volume = 2<br />
    /// UI = 4
    /// </summary>
    [Flags]
    public enum VertexMeshGeometry
    {
        None = 0,
        Flat = 1,
        Volume = 2,
        UI = 4
    }

    public enum VertexMeshShape
    { 
        Unknown,
        Circle,
        CircleOutline,
        Rectangle,
        RectangleOutline,
        Line
    }
}
