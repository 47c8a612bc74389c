/*
 * Defines swipe directions plus tap, combinable UI state flags and animation phases.
 */
using System;

namespace Dradato.Unity.UI
{
    public enum Swipe
    {
        None,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
		UpRight,
		DownLeft,
        DownRight,
        Tap
    }

    [Flags]
    public enum UIState
    {
        /// <summary>
        /// Init is zero, so HasFlag(UIState.Init) is true for any value; test it with equality
        /// instead.
        /// </summary>
        Init = 0,
        Visible = 1,
        Hidden = 2,
        Animating = 4,
        Loading = 8
    }

    public enum UIAnimState
    {
        Delay,
        Idle,
        Expand,
        Collapse,
        Abort
    }
}
