/*
 * An abstract Unity component base class with no members of its own.
 */
using UnityEngine;

namespace Dradato.Unity.IO.USB {
    
    public abstract class AbstractUSBController : MonoBehaviour {

    }
}
