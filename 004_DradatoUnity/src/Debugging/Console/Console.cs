using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Dradato.Unity.Debugging.Console.Commands;
using ZenmeTra.Logging;



namespace Dradato.Unity.Debugging.Console
{
  /// <summary>
  /// The current result of a command execution.
  /// </summary>
  public class CommandResult
  {
    private MessageType messageType;
    private string message;
    private IConsoleCommand command;


    /// <summary>
    /// The output result message type.
    /// </summary>
    public MessageType Type
    {
      get { return messageType; }
    }

    /// <summary>
    /// The output result message.
    /// </summary>
    public string Message
    {
      get { return message; }
    }

    /// <summary>
    /// The excuted command - may be useful for special checks.
    /// </summary>
    public IConsoleCommand Command
    {
      get { return command; }
    }


    /// <summary>
    /// Initializes a new output command message.
    /// </summary>
    public CommandResult( MessageType messageType, string message, IConsoleCommand cmd )
    {
      this.messageType = messageType;
      this.message     = message;
      this.command     = cmd;
    }
  }

  [DisallowMultipleComponent]
  [HelpURL("https://dev.example/wiki/Unity_InGame_Console")]
  public class Console : MonoBehaviour 
  {
    #region CONSTANTS

    public const string GAME_OBJECT_NAME = "ConsolePanel";
    
    private const string COLOR_TAG_WARNING  = "<color=#ffa500ff>";
    private const string COLOR_TAG_ERROR    = "<color=#ff0000ff>";
    private const string COLOR_TAG_ALL      = "<color=#55a1ff>";

    private const int    MAX_COMMAND_HISTORY  = 20;

    #endregion

    #region FIELDS

    // Singelton
    private static Console instance = null;

    // UI Components
    public Text       headlineComponent;
    public Text       outputComponent;
    public InputField inputComponent;

    // Main
    private Dictionary<string, IConsoleCommand> commandList;

    // System State
    private bool isVisible;
    private bool executeNow;
    private bool completeNow;

    // History
    private List<string> commandHistory;
    private int historyPosition;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// The singelton console instance.
    /// </summary>
    public static Console Instance
    {
      get { return instance; }
    }

    /// <summary>
    /// The command list.
    /// </summary>
    public Dictionary<string, IConsoleCommand> CommandList
    {
      get { return this.commandList; }
    }

    #endregion

    #region UNITY EVENTS

    protected void Awake()
    {
      if( instance == null ){
        instance = this;

        // Init This Console
        this.init();
        this.clear();
        this.hide();
      }
    }

    protected void Update()
    {
      // Get Current Input
      string input = this.inputComponent.text;

      // Cut Some Shit If neccessary :/
      this.cutObsoleteText();

      if( this.executeNow )
      {
        this.execCommand( input );

        // Clear Text Input Field 
        this.inputComponent.text = "";
        this.inputComponent.Select();
        this.inputComponent.ActivateInputField();
        this.executeNow = false;
      }

      if( this.completeNow )
      {
        this.autoComplete( input );
        this.completeNow = false;
      }
    }

    protected void OnGUI()
    {
      Event e = Event.current;

      // KEYCODE KEYBOARD PRESSES
      if( e.isKey && e.type == EventType.KeyUp )
      {
        if( this.isVisible )
        {
          if( this.inputComponent.text != "" && e.keyCode == KeyCode.Return )
          {
            this.executeNow = true;
            return;
          }

          if( e.keyCode == KeyCode.UpArrow && this.commandHistory.Count > 0 )
          {
            this.inputComponent.text = this.getHistoryEntry( this.historyPosition - 1 );
            return;
          }

          if( e.keyCode == KeyCode.DownArrow && this.commandHistory.Count > 0 )
          {
            this.inputComponent.text = this.getHistoryEntry( this.historyPosition + 1 );
            return;
          }

          if( e.keyCode == KeyCode.Tab )
          {
            this.completeNow = true;
            return;
          }
        }
      }
    }

    #endregion

    #region COMMAND/SYSTEM SHIT METHODS

    private void init()
    {
      // Init Headline
      this.headlineComponent.text = "<b>CONSOLE - Unity TELTELIO - "+ Application.productName +"</b> v."+ Application.version;

      // Enable Rich Text Support for Unity Console UI
      this.outputComponent.supportRichText = true;
      this.commandHistory = new List<string>();
      this.historyPosition = -1;

      // Generate Command List
      this.commandList = new Dictionary<string, IConsoleCommand>();

      // Add Commands
      this.addCommand( new CmdClear() );
      this.addCommand( new CmdDlvl() );
      this.addCommand( new CmdHelp() );
      this.addCommand( new CmdInfo() );
      this.addCommand( new CmdFps() );
      this.addCommand( new CmdRestart() );
      this.addCommand( new CmdRunInBG() );
    }

    private void execCommand( string cmd )
    {
      cmd = cmd.Trim();

      // Add Command To History Vault
      this.addToHistory( cmd );

      // Log Input Command To Console
      this.writeln( MessageType.Command, cmd );

      // Get Command/Parameters
      string[] input = Regex.Split( cmd, " +" );

      // Check If Command Exists
      if( !this.commandList.ContainsKey( input[0] ) )
      {
        this.writeln( MessageType.Error, "Command '"+ input[0] +"' not found!" );
        return;
      }

      // Separat Command And Parameters
      string[] param = null;
      
      if( input.Length > 1 ) {
        param = new string[ input.Length -1 ];

        for( int i=1; i < input.Length; i++ )
          param[ i -1 ] = input[i];
      }

      // Exec Command
      CommandResult result = this.commandList[ input[0] ].execCommand( param );

      // Check if the command told us to display something
      if( result != null )
        this.writeln( result.Type, result.Message );
    }

    /// <summary>
    /// Find the Max matching substring of two strings (If Any Match Exists).
    /// </summary>
    /// <param name="str1">First String of Comparison.</param>
    /// <param name="str2">Second String of Comparison.</param>
    /// <returns>The max matching substring, or empty string "" if none matches.</returns>
    private string findLargestSubStringMatch( string str1, string str2 )
    {
      string match = "";
      int minLength = Mathf.Min( str1.Length, str2.Length );

      for( int i = 0; i < minLength; ++i )
      {
        if( str1[i] == str2[i] ) {
          match = match + str1[i];
        }
        else {
          return match;
        }
      }

      return match;
    }

    /// <summary>
    /// Autocomplete the passed string.
    /// </summary>
    /// <param name="cmd">Command the user started writing, and then pressed the TAB key.</param>
    private void autoComplete( string cmd )
    {
      var cmdTab = new List<string>( this.commandList.Keys );

      // First Remove All Not Matching Command Names From List
      string match = null;

      for( var i = cmdTab.Count -1; i > -1; --i )
      {
        // Remove If It Does Not Match At All
        if( !cmdTab[i].StartsWith( cmd ) )
        {
          cmdTab.RemoveAt( i );
          continue;
        }

        // Check Largest Match/Union - If Any Command Exists
        if( match == null ) {
          match = cmdTab[i];
          continue;
        }

        match = findLargestSubStringMatch( match, cmdTab[i] );
      }

      // Nothing Matched At All, Nothing To Do :(
      if( cmdTab.Count == 0 ) {
        return;
      }

      // Only One Commands Matches, Autocomplete Notated Command
      if( cmdTab.Count == 1 ) {
        this.inputComponent.text = cmdTab[0];
        return;
      }

      // Autocomplete Common Matching Substring Of All Commands
      this.inputComponent.text = match;
    }

    /// <summary>
    /// Add a command to the command history.
    /// </summary>
    /// <param name="cmd">Command.</param>
    private void addToHistory( string cmd )
    {
      this.commandHistory.Add( cmd );

      if( this.commandHistory.Count > MAX_COMMAND_HISTORY )
        this.commandHistory.RemoveAt(0);

      this.historyPosition = this.commandHistory.Count;
    }

    private string getHistoryEntry( int index )
    {
      if( index >= this.commandHistory.Count )
        index = 0;

      if( index < 0 )
        index = this.commandHistory.Count -1;

      historyPosition = index;
      return this.commandHistory[ historyPosition ];
    }

    /// <summary>
    /// Adds a new command to the console - you may of course add your own
    /// commands to the ingame console - If we missed one command ^^.
    /// </summary>
    /// <param name="cmd">Command to add.</param>
    public void addCommand( IConsoleCommand cmd )
    {
      this.commandList.Add( cmd.getCMD(), cmd );
    }

    //
    // Listen To Input Value Changes
    // 

    public void OnInputValueChanged( string value )
    {
      //
      // WORKAROUND:
      //  The Show Method ( isVisible = true ), which should open the console window
      //  ( KeyCode ^ released ) will cause a new character insert to the input
      //  component, which then will be removed by this workaround method.
      //
      this.inputComponent.text = this.inputComponent.text.Replace("^", "");
    }

    #endregion

    #region PUBLIC VISIBILITY METHODS

    /// <summary>
    /// Toggles console visibility: show/hide.
    /// </summary>
    public void toggle()
    {
      if( this.isVisible ) {
        this.hide();
        return;
      }

      this.show();
    }

    /// <summary>
    /// Shows the console.
    /// </summary>
    public void show()
    {
      this.isVisible = true;
      this.gameObject.SetActive( true );
      this.inputComponent.Select();
      this.inputComponent.ActivateInputField();
    }

    /// <summary>
    /// Hides the console.
    /// </summary>
    public void hide()
    {
      this.isVisible = false;
      this.gameObject.SetActive( false );
    }

    #endregion

    #region OUTPUT TEXT METHODS

    /// <summary>
    /// Cut Obsolete Text If Text Is Growing To Long  (Avoid Possible OutOfMemoryExceptions
    /// after a long playing time). This Is Only For Performance Issues, Because You Can
    /// Increase The Text Buffer Insanley High.
    /// </summary>
    private void cutObsoleteText()
    {
      const int MAX_TEXT_BUFFER = 15000;

      if( this.outputComponent.text.Length <= MAX_TEXT_BUFFER )
        return;

      // Remove 1st Line
      int index = this.outputComponent.text.IndexOf( "\n" );

      this.outputComponent.text = this.outputComponent.text.Substring( index + "\n".Length );
    }

    #endregion

    #region WRITELN METHODS - LOG

    /// <summary>
    /// Log a debug level message.
    /// </summary>
    public void log( ApplicationLogger.DebugLevel level, string msg )
    {
      string debugMsg = "<b>["+ level.ToString().ToUpper() +"]</b>: " + msg;

      if( level == ApplicationLogger.DebugLevel.WARNING )
      {
        // Warning Color
        debugMsg = COLOR_TAG_WARNING + debugMsg +"</color>";
      }
      else if( level == ApplicationLogger.DebugLevel.ERROR || level == ApplicationLogger.DebugLevel.CRIT )
      {
        // Error Color
        debugMsg = COLOR_TAG_ERROR + debugMsg +"</color>";
      }
      else if( level == ApplicationLogger.DebugLevel.ALL )
      {
        // Default Color
        debugMsg = COLOR_TAG_ALL + debugMsg +"</color>";
      }
      
      this.outputComponent.text = this.outputComponent.text + debugMsg +"\n";
    }

    // OUTPUT!!!

    /// <summary>
    /// Log a message to the ingame console.
    /// </summary>
    /// <param name="type">Message Type.</param>
    /// <param name="msg">String value - Message.</param>
    public void writeln( MessageType type, string msg )
    {
      if( type == MessageType.Command )
      {
        this.outputComponent.text = this.outputComponent.text +"<b>[CMD]:</b> "+ msg +"\n";
        return;
      }

      if( type == MessageType.Error )
      {
        this.outputComponent.text = this.outputComponent.text +"<color=#ff0000ff><b>[CMD ERROR]:</b> "+ msg +"</color>\n";
        return;
      }

      if( type == MessageType.Output )
      {
        this.outputComponent.text = this.outputComponent.text + COLOR_TAG_ALL + msg +"</color>\n";
        return;
      }
    }

    /// <summary>
    /// Clears the console output.
    /// </summary>
    public void clear()
    {
      this.outputComponent.text = COLOR_TAG_ALL +"<b> >> READY</b></color>\n";
    }

    #endregion

  }
}
