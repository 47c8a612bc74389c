/*
 * Holds a serializable state record of hash, name and type, where Default is fixed at -1 and the
 * other types start at zero.
 */
using System;

namespace Dradato.Unity.Components.StateMachine
{
    public enum AnimatorStateType : int
    {
        Default = -1,
        Start = 0,
        End = 1,
        TransitionPoint = 2,
    }

    [Serializable]
    public struct AnimatorState
    {
        public int idHash;
        public string name;
        public AnimatorStateType type;
    }
}
