namespace Dradato.Unity {

	using System;
	using System.Diagnostics;
	using System.Linq;
	using UnityEngine;
	using Dradato.Unity.Components;
	using Dradato.Unity.Debugging;
	using ZenmeTra.Logging;

	/// <summary>
	/// The program's controller. It starts the logging when it wakes (the UnityLogger is the
	/// program's ApplicationLogger), describes the program and the system for the console's info,
	/// restarts the program and tells every ILocalable in the scene about a language change.
	/// </summary>
	public class ApplicationController : MonoBehaviour {

		protected static ApplicationController instance;

		public static ApplicationController Instance {
			get{ return instance; }
		}

		protected virtual void Awake() {
			instance = this;
			UnityLogger.Instance.initialize("Start of " + Application.productName + " v." + Application.version);
		}

		public string applicationInfo() {
			return "<b>" + Application.productName + "</b> v." + Application.version + "\n" +
				"Platform: " + Application.platform + "\n" +
				"Running since: " + AbstractLogger.StartTime.ToString("yyyy-MM-dd HH:mm:ss") + "\n" +
				"Debug Level: " + ApplicationLogger.CurrentDebugLevel + "\n";
		}

		public string systemInfo() {
			return "OS: " + Environment.OSVersion + "\n" +
				"Processors: " + Environment.ProcessorCount + "\n" +
				"Memory: " + SystemInfo.systemMemorySize + " MB\n";
		}

		/// <summary>
		/// Starts the program anew (with its command line arguments when keepArguments is set) and
		/// quits this one.
		/// </summary>
		public static void restart(bool keepArguments) {
			ProcessStartInfo start = new ProcessStartInfo(Environment.ProcessPath);
			if(keepArguments){
				foreach(string argument in Environment.GetCommandLineArgs().Skip(1)){
					start.ArgumentList.Add(argument);
				}
			}
			UnityLogger.Instance.info("Restarting " + start.FileName);
			Process.Start(start);
			Application.Quit();
		}

		public void changeLanguage(string localeCode) {
			foreach(MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>()){
				if(behaviour is ILocalable localable){
					localable.changeLanguage(localeCode);
				}
			}
		}
	}
}
