// Stand-in for Xamarin.Mac's Security: Authorization runs the tool it is given, with the rights this process has.
using System;
using System.Diagnostics;
using System.Linq;

namespace Security
{
	public enum AuthorizationFlags
	{
		Defaults = 0
	}

	public enum AuthorizationStatus
	{
		Canceled = -60006
	}

	public class Authorization : IDisposable
	{
		public static Authorization Create (AuthorizationFlags flags)
		{
			return new Authorization ();
		}

		/// <summary>
		/// Runs the tool with exactly these arguments and waits for it; like the real call once the tool
		/// is launched, it returns 0 whatever the tool's own exit code.
		/// </summary>
		public int ExecuteWithPrivileges (string pathToTool, AuthorizationFlags flags, string [] args)
		{
			// Mono splits ProcessStartInfo.Arguments as a shell does, so each argument goes in single quotes.
			var argomenti = string.Join (" ", args.Select (a => "'" + a.Replace ("'", "'\\''") + "'"));
			using (var processo = Process.Start (new ProcessStartInfo (pathToTool, argomenti) { UseShellExecute = false }))
				processo.WaitForExit ();
			return 0;
		}

		public void Dispose ()
		{
		}
	}
}
