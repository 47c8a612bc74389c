/*
 * Five console commands, each named by the word its getCMD returns: fps reads or sets
 * Application.targetFrameRate, help lists the commands in Console.Instance.CommandList or shows
 * one command's help, info joins the application and system text from ApplicationController,
 * restart calls ApplicationController.restart, and runinbg reads or sets
 * Application.runInBackground. execCommand takes null parameters as a call with no argument and
 * returns a CommandResult of Output or Error that carries the command itself; shortInfo is the
 * line that help lists, and help is the usage text.
 */
using System;
using System.Linq;

namespace Dradato.Unity.Debugging.Console.Commands {
	public class CmdFps : IConsoleCommand {

		public string getCMD(){
			return "fps";
		}

		public CommandResult execCommand(string[] parameters = null) {
			// Only null counts as a call with no argument; with one, parameters[0] is the only
			// argument read.
			if (parameters == null) {
				return new CommandResult(MessageType.Output, "Current FPS is: " + UnityEngine.Application.targetFrameRate, this);
			}
			try{
				// Int32.Parse fails on text that is not a whole number or does not fit an int,
				// such as "abc" or "60.5"; the catch then answers with Error and the frame rate
				// stays as it was. In Unity, -1 means the platform's default rate.
				UnityEngine.Application.targetFrameRate = Int32.Parse(parameters[0]);
			}catch(Exception){
				return new CommandResult(MessageType.Error, "wrong argument: " + parameters[0], this);
			}

			// The value is read back from Unity, not echoed from the argument.
			return new CommandResult(MessageType.Output, "Set Max FPS to: " + UnityEngine.Application.targetFrameRate, this);
		}

		public string shortInfo() {
			return "Shows or Changes the Max FPS.";
		}

		public string help() {
			return "<b>USAGE: " + this.getCMD() + " [newdmaxfps or -1]</b>\n" + this.shortInfo();
		}

	}

	public class CmdHelp : IConsoleCommand {
		public string getCMD() {
			return "help";
		}

		public CommandResult execCommand(string[] parameters = null) {
			if (parameters == null) {
				return new CommandResult(MessageType.Output, shortInfo(), this);
			} else if (!Console.Instance.CommandList.ContainsKey(parameters[0])) {
				return new CommandResult(MessageType.Error, "Command '" + parameters[0] + "' not found!", this);
			} else {
				return new CommandResult(MessageType.Output, Console.Instance.CommandList[parameters[0]].help(), this);
			}
		}

		public string shortInfo() {
			string info = "<b>Welcome to the grid User!</b>\nI am your MCC (Master Control Console) and these are your options:";
			// Each entry adds a bold [word] line. The entry whose key equals "help" gets no short
			// text, because its shortInfo is this method, and calling it would recurse without
			// end.
			foreach (String key in Console.Instance.CommandList.Keys.ToArray()) {
				IConsoleCommand command = Console.Instance.CommandList[key];
				info += "\n - <b>[" + command.getCMD() + "]</b>";
				if (key != this.getCMD()) {
					info += " - " + command.shortInfo();
				}
			}
			return info;
		}

		public string help() {
			return shortInfo();
		}
	}

	public class CmdInfo : IConsoleCommand {

		public string getCMD() {
			return "info";
		}

		public CommandResult execCommand(string[] parameters = null) {
			// Any parameters are ignored.
			return new CommandResult(MessageType.Output, ApplicationController.Instance.applicationInfo() + ApplicationController.Instance.systemInfo(), this);
		}

		public string shortInfo() {
			return "Shows the System info.";
		}

		public string help() {
			return shortInfo();
		}

	}

	public class CmdRestart : IConsoleCommand {

		public string getCMD() {
			return "restart";
		}

		public CommandResult execCommand(string[] parameters = null) {
			ApplicationController.restart(false);
			return new CommandResult(MessageType.Output, "Restarting now...", this);
		}

		public string shortInfo() {
			return "Restarts the application";
		}

		public string help() {
			return "<b>USAGE: " + this.getCMD() + "</b>\n" + this.shortInfo();
		}

	}

	public class CmdRunInBG : IConsoleCommand {

		public string getCMD() {
			return "runinbg";
		}

		public CommandResult execCommand(string[] parameters = null) {
			string state = "Off";

			// no parameter - return current state
			if (parameters == null) {
				
				if(UnityEngine.Application.runInBackground){
					state = "On";
				}
				
				return new CommandResult(MessageType.Output, "Run In Background is : <b>" + state + "</b>", this);
			}
			
			// Only "y", in either case, turns it on; every other argument, "n" included, turns it
			// off.
			if(parameters[0].ToLower() == "y"){
				ZenmeTra.Logging.ApplicationLogger.Instance.log(ZenmeTra.Logging.ApplicationLogger.DebugLevel.WARNING, "<color=#ffa500ff><b>WARNING: 'Run In Background' is now ON.</b> This can cause instability and unforeseeable behaviour.</color>");
				UnityEngine.Application.runInBackground = true;
			} else {
				UnityEngine.Application.runInBackground = false;
			}
			// The state is read back, so the text shows what Application.runInBackground holds
			// after the set.
			if(UnityEngine.Application.runInBackground){
				state = "On";
			}
			
			return new CommandResult(MessageType.Output, "Set 'Run In Background' to: " + state, this);
		}

		public string shortInfo() {
			return "Toggles if the application can run in background or shows the current state.";
		}

		public string help() {
			return "<b>USAGE: " + this.getCMD() + " [y/n]</b>\n" + this.shortInfo() + "\n<b>WARNING:</b>\nTurning 'Run In Background' On can cause instability and unforeseeable behaviour.";
		}

	}
}
