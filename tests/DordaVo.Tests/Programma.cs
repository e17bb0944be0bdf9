using System;
using System.IO;
using AppKit;
using Foundation;
using Xunit;

// the tests share the static DataManager and the console
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace DordaVo.Tests
{
	static class Programma
	{
		// the folder that holds the installer, where the install looks for the application after /Applications
		public static readonly string CartellaBase = Path.GetDirectoryName (NSBundle.MainBundle.BundlePath);

		/// <summary>
		/// Starts the program as MainClass does, or shows the window that avvio opens, types the input lines and
		/// returns what the window printed once the input is over and no download is pending.
		/// </summary>
		public static string Esegui (string input, Action avvio = null)
		{
			var uscita = new StringWriter ();
			Console.SetOut (uscita);
			Console.SetIn (new StringReader (input));
			NSApplication.Init ();
			if (avvio == null)
				NSApplication.SharedApplication.Delegate = new AppDelegate ();
			else
				avvio ();
			NSApplication.Main (new string [0]);
			return uscita.ToString ();
		}
	}
}
