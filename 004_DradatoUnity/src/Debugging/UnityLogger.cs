using UnityEngine;
using UnityEngine.Assertions;
using System;

using ZenmeTra.Logging;
using Dradato.Unity.Debugging.Console;
// UI.Dialogs.ErrorDialog
using Dradato.Unity.UI.Dialogs;



namespace Dradato.Unity.Debugging
{
  /// <summary>
  /// Unity logger.
  /// </summary>
  public class UnityLogger : ApplicationLogger
  {
    #region PROPERTIES

    public static new UnityLogger Instance
    {
      get {
        if( ApplicationLogger.instance == null ) {
          ApplicationLogger.MESSAGE_PREFIX  = "TELTELIO";
          ApplicationLogger.FILENAME_PREFIX = "U7M_";
          ApplicationLogger.instance = new UnityLogger();
        }

        return (UnityLogger) ApplicationLogger.instance;
      }
    }

    #endregion

    #region UNITY EDITOR STUFF

    /// <summary>
    /// Placeholder for logging a message to the "Unity Editor Console"; does nothing.
    /// </summary>
    /// <param name="msg">string value - Message.</param>
    public static void editorLog( string msg )
    {
    }
    
    /// <summary>
    /// Placeholder for logging an error to the "Unity Editor Console"; does nothing.
    /// </summary>
    /// <param name="msg">string value - Message.</param>
    public static void editorError( string msg )
    {
    }
    
    /// <summary>
    /// Placeholder for logging a warning to the "Unity Editor Console"; does nothing.
    /// </summary>
    /// <param name="msg">string value - Message.</param>
    public static void editorWarning( string msg )
    {
    }
    
    /// <summary>
    /// Log a message to the "Unity Editor Console"
    /// </summary>
    /// <param name="lvl">Type of debug level.</param>
    /// <param name="msg">String value - message.</param>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    protected static void logUnityEditor( ApplicationLogger.DebugLevel lvl, string msg )
    {
      // Generate Colored Debug Type
      string styleStart = "";
      string styleEnd   = "";

      if( lvl == ApplicationLogger.DebugLevel.WARNING || lvl == ApplicationLogger.DebugLevel.ALERT )
      {
        styleStart = "<color=#ffa500ff>";
        styleEnd   = "</color>";
      }

      if( lvl == ApplicationLogger.DebugLevel.ERROR || lvl == ApplicationLogger.DebugLevel.FATAL ||
          lvl == ApplicationLogger.DebugLevel.CRIT )
      {
        styleStart = "<color=#ff0000ff>";
        styleEnd   = "</color>";
      }

      // Create Message
      string msgToLog = "["+ ApplicationLogger.MESSAGE_PREFIX +"] "+ styleStart +"["+ lvl.ToString().ToUpper() +"] "+ styleEnd;

      if( lvl >= ApplicationLogger.DebugLevel.CMD )
      {
        msgToLog += "<color=#0090ffff>"+ msg +"</color>";
      }
      else {
        msgToLog = msgToLog + msg;
      }

      // Log It
      //
      // Use debug log functions that create Ingame Exceptions for Errors
      // With red pointed debug lines
      // Order: ERROR, FATAL, CRIT
      if( lvl == ApplicationLogger.DebugLevel.ERROR || lvl == ApplicationLogger.DebugLevel.FATAL || 
          lvl == ApplicationLogger.DebugLevel.CRIT )
      {
        UnityEngine.Debug.LogError( msgToLog );
      }
      else {
        // Order: WARNING, ALERT
        if( lvl == ApplicationLogger.DebugLevel.WARNING || lvl == ApplicationLogger.DebugLevel.ALERT )
          UnityEngine.Debug.LogWarning( msgToLog );
        else
          UnityEngine.Debug.Log( msgToLog );
      }

      // Order: CRIT (Show Error Dialog)
      if( lvl == ApplicationLogger.DebugLevel.CRIT && ErrorDialog.hasInstantiated() )
      {
        ErrorDialog.Instance.show();

        // show log
        ErrorDialog.Instance.setErrorMessage( msg );
      }
    }
    
    #endregion

    #region LOGIN IMPLEMENTATION

    #region ADDITIONAL LOGIN METHODS

    /// <summary>
    /// Log a message to ingame console
    /// </summary>
    /// <param name="lvl">Debug Level.</param>
    /// <param name="msg">String value - Message.</param>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("UNITY_STANDALONE_WIN")]
    [System.Diagnostics.Conditional("UNITY_IOS")]
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    protected void logUnityIngame( ApplicationLogger.DebugLevel lvl, string msg )
    {
      // Only log to ingame console if it is really ready. We don't want to enfornce
      // console right now.
      if( Console.Console.Instance != null )
      {
        Console.Console.Instance.log( lvl, msg );
      }
    }
    
    #endregion

    #region INTEFACE IMPLEMENTATION

    /// <see cref="ApplicationLogger.log(DebugLevel,string)"/>
    public override void log( DebugLevel lvl, string msg )
    {
      // Unity Editor Console Log
      logUnityEditor( lvl, msg );

      #region CONSOLE & FILE LOGGINGS

      // "all" Is a Reserved Debug Level for Special Outputs
      if( lvl != ApplicationLogger.DebugLevel.ALL )
      {
        // Ingame Console & File Logging Is Dependent On Current Debug Level
        if( ApplicationLogger.currentDebugLevel == ApplicationLogger.DebugLevel.NONE ||
            ApplicationLogger.currentDebugLevel < lvl )
          return;
      }

      // Ingame Console Log
      // No CMD Output Here!
      if( lvl < ApplicationLogger.DebugLevel.CMD )
      {
        logUnityIngame( lvl, msg );
      }

      // File Log:
      // Do not log CMD to file!
      if( lvl < ApplicationLogger.DebugLevel.CMD )
        logToFileWin( lvl, msg );

      #endregion
    }
    
    #endregion
	
    #endregion
  }
}
