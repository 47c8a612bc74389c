using System;



namespace Dradato.Unity.Debugging.Console.Commands
{
  /// <summary>
  /// Clears the entire ingame console.
  /// </summary>
  public class CmdClear : IConsoleCommand
  {
    public string getCMD()
    {
      return "clear";
    }

    public CommandResult execCommand( string[] parameters = null )
    {
      Console.Instance.clear();

      return null;
    }

    public string shortInfo()
    {
      return "Clears the console window.";
    }

    public string help()
    {
      // Same As Short Info Yet
      return this.shortInfo();
    }
  }
}
