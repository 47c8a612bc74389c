/*
 * Numbers three console message kinds, command, error and output, from zero.
 */
namespace Dradato.Unity.Debugging.Console
{
    public enum MessageType {
        Command = 0,
        Error  = 1,
        Output = 2
    }
}
