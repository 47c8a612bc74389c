using System;
using ZenmeTra.Logging;



namespace Dradato.Unity.Debugging.Console.Commands
{
  /// <summary>
  /// Show and Set Debug Level.
  /// </summary>
  public class CmdDlvl : IConsoleCommand
  {
    #region CONSTANTS

    private const string CMD = "dlvl";

    #endregion

    #region COMMAND METHODS

    /// <see cref="IConsoleCommand.getCMD"/>
    public string getCMD()
    {
      return CmdDlvl.CMD;
    }

    /// <see cref="IConsoleCommand.execCommand"/>
    public CommandResult execCommand( string[] parameters = null )
    {
      // SHOW THE CURRENT DEBUG LEVEL
      if( parameters == null ) {
        return new CommandResult( MessageType.Output, "Current Debug Level is: "+ ApplicationLogger.CurrentDebugLevel.ToString(), this );
      }

      // SET NEW DEBUG LEVEL - check if debug level does exist!
      try {
        ApplicationLogger.setCurrentDebugLevel( parameters[0] );
      }
      catch( Exception )
      {
        return new CommandResult( MessageType.Error, "No Debug Level: "+ parameters[0], this );
      }

      // Output Current Debug Level - Since We Did Not Enter An Unknown/Unavailable Result
      return new CommandResult( MessageType.Output, "Set Current Debug Level to: "+ ApplicationLogger.CurrentDebugLevel.ToString(), this );
    }

    /// <see cref="IConsoleCommand.shortInfo"/>
    public string shortInfo()
    {
      return "Shows or Changes the Debug Level.";
    }

    /// <see cref="IConsoleCommand.help"/>
    public string help()
    {
      return "<b>USAGE: "+ this.getCMD() +" [newdebuglevel]</b>\n"+ this.shortInfo() +"\n"+
             " Debug level can be:\n"+
             " - "+ ApplicationLogger.DebugLevel.NONE.ToString()    +"\n"+
             " - "+ ApplicationLogger.DebugLevel.CRIT.ToString()    +"\n"+
             " - "+ ApplicationLogger.DebugLevel.ERROR.ToString()   +"\n"+
             " - "+ ApplicationLogger.DebugLevel.WARNING.ToString() +"\n"+
             " - "+ ApplicationLogger.DebugLevel.NOTICE.ToString()  +"\n"+
             " - "+ ApplicationLogger.DebugLevel.INFO.ToString()    +"\n"+
             " - "+ ApplicationLogger.DebugLevel.DEBUG.ToString();
    }

    #endregion
  }
}
