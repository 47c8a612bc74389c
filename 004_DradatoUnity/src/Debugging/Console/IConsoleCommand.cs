/*
 * Declares a console command: its command string, execution with optional parameters, short info
 * and help.
 */
namespace Dradato.Unity.Debugging.Console
{
    public interface IConsoleCommand
    { 
        string getCMD();    
        CommandResult execCommand(string[] parameters=null);
        string shortInfo();  
        string help();
    }
}
