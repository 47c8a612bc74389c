/*
 * Empty abstract base that ties Arduino devices to the serial controller.
 */
namespace Dradato.Unity.IO.Serial
{
    public abstract class ArduinoController : AbstractSerialController
    {
    }

}
