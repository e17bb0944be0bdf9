// Stand-in for Xamarin.Mac's AppKit: only the members that DordaVo calls. The key window is shown as text in the
// terminal and the person's input comes from standard input: a button's title clicks it, a popup item selects it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Foundation;

namespace AppKit
{
	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}
	}

	public class NSApplication : NSObject
	{
		internal static NSWindow KeyWindow;
		static BlockingCollection<string> righe;
		static BlockingCollection<Action> coda;
		static string ultimaSchermata;

		public static NSApplication SharedApplication { get; private set; }

		public NSApplicationDelegate Delegate { get; set; }

		public static void Init ()
		{
			SharedApplication = new NSApplication ();
			KeyWindow = null;
			ultimaSchermata = null;
		}

		/// <summary>
		/// The main loop: runs the input lines and what asynchronous operations post, one at a time on this thread,
		/// and ends at the end of the input once no operation is pending.
		/// </summary>
		public static void Main (string [] args)
		{
			var precedente = SynchronizationContext.Current;
			var contesto = new ContestoPrincipale ();
			righe = new BlockingCollection<string> ();
			coda = new BlockingCollection<Action> ();
			SynchronizationContext.SetSynchronizationContext (contesto);
			try {
				SharedApplication.Delegate?.DidFinishLaunching (new NSNotification ());
				new Thread (Leggi) { IsBackground = true }.Start ();
				while (!(righe.IsCompleted && contesto.Operazioni == 0 && coda.Count == 0)) {
					var azione = coda.Take ();
					try {
						azione ();
					} catch (Exception ex) {
						// As AppKit does, an exception thrown by an action is logged and the loop goes on.
						Console.WriteLine ((ex as TargetInvocationException)?.InnerException ?? ex);
					}
					Mostra ();
				}
			} finally {
				SynchronizationContext.SetSynchronizationContext (precedente);
			}
		}

		static void Leggi ()
		{
			string riga;
			while ((riga = Console.In.ReadLine ()) != null) {
				righe.Add (riga.Trim ());
				// An alert may have taken the line already: then there is nothing left to run.
				Accoda (() => {
					if (righe.TryTake (out var prossima))
						Esegui (prossima);
				});
			}
			righe.CompleteAdding ();
			Accoda (() => { });
		}

		internal static void Accoda (Action azione)
		{
			coda.Add (azione);
		}

		/// <summary>The next input line, for an alert or a panel; null at the end of the input.</summary>
		internal static string LeggiRiga ()
		{
			return righe.TryTake (out var riga, Timeout.Infinite) ? riga : null;
		}

		static void Esegui (string riga)
		{
			var viste = KeyWindow?.ContentView?.Visibili ().ToList () ?? new List<NSView> ();
			var pulsante = viste.OfType<NSButton> ().FirstOrDefault (p => p.Enabled && p.Title.Trim () == riga);
			if (pulsante != null) {
				pulsante.Clicca ();
				return;
			}
			foreach (var menu in viste.OfType<NSPopUpButton> ().Where (m => m.Voci.Contains (riga)))
				menu.IndexOfSelectedItem = menu.Voci.IndexOf (riga);
		}

		/// <summary>Prints the key window's content when it differs from what was printed last.</summary>
		internal static void Mostra ()
		{
			var schermata = KeyWindow?.ContentView?.Testo ();
			if (schermata == null || schermata == ultimaSchermata)
				return;
			ultimaSchermata = schermata;
			Console.WriteLine ("----------------------------------------");
			Console.Write (schermata);
		}
	}

	/// <summary>Xamarin.Mac's main thread context: what is posted to it runs on the main loop.</summary>
	class ContestoPrincipale : SynchronizationContext
	{
		internal int Operazioni;

		public override void Post (SendOrPostCallback d, object state)
		{
			NSApplication.Accoda (() => d (state));
		}

		public override void OperationStarted ()
		{
			Interlocked.Increment (ref Operazioni);
		}

		public override void OperationCompleted ()
		{
			Interlocked.Decrement (ref Operazioni);
			NSApplication.Accoda (() => { });
		}

		public override SynchronizationContext CreateCopy ()
		{
			return this;
		}
	}

	public class NSWindow : NSObject
	{
		NSView contentView;

		public NSView ContentView {
			get { return contentView; }
			set {
				contentView = value;
				NSApplication.Mostra ();
			}
		}

		public void MakeKeyAndOrderFront (NSObject sender)
		{
			NSApplication.KeyWindow = this;
			NSApplication.Mostra ();
		}
	}

	public class NSWindowController : NSObject
	{
		public NSWindowController (NSWindow window)
		{
			Window = window;
		}

		public NSWindow Window { get; set; }
	}

	public class NSViewController : NSObject
	{
		readonly string nibName;
		readonly NSBundle bundle;
		NSView view;

		public NSViewController (IntPtr handle)
		{
		}

		public NSViewController (NSCoder coder)
		{
		}

		public NSViewController (string nibName, NSBundle bundle)
		{
			this.nibName = nibName;
			this.bundle = bundle;
		}

		/// <summary>Loaded from "nibName.xib" in the bundle on first use.</summary>
		public NSView View {
			get {
				if (view == null && nibName != null)
					Nib.Carica (this, nibName, bundle);
				return view;
			}
			set { view = value; }
		}
	}

	public class NSView : NSObject
	{
		internal readonly List<NSView> Figli = new List<NSView> ();

		public bool Hidden { get; set; }

		internal IEnumerable<NSView> Visibili ()
		{
			return Hidden ? Enumerable.Empty<NSView> () : new [] { this }.Concat (Figli.SelectMany (f => f.Visibili ()));
		}

		internal string Testo ()
		{
			var testo = new StringBuilder ();
			foreach (var vista in Visibili ())
				vista.Descrivi (testo);
			return testo.ToString ();
		}

		internal virtual void Descrivi (StringBuilder testo)
		{
		}
	}

	public class NSControl : NSView
	{
		internal NSObject Target;
		internal string Action;

		public string StringValue { get; set; } = "";

		public bool Enabled { get; set; } = true;

		/// <summary>Calls the target's method that carries [Action] with this control's selector.</summary>
		internal void Clicca ()
		{
			var metodo = Target.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First (m => m.GetCustomAttribute<ActionAttribute> ()?.Selector == Action);
			metodo.Invoke (Target, new object [] { this });
		}
	}

	public class NSTextField : NSControl
	{
		internal override void Descrivi (StringBuilder testo)
		{
			if (StringValue != "")
				testo.AppendLine (StringValue);
		}
	}

	public class NSButton : NSControl
	{
		internal string Title = "";

		internal override void Descrivi (StringBuilder testo)
		{
			testo.AppendLine ("[" + Title + "]" + (Enabled ? "" : " (disattivato)"));
		}
	}

	public class NSPopUpButton : NSControl
	{
		internal readonly List<string> Voci = new List<string> ();

		public long IndexOfSelectedItem { get; set; } = -1;

		public void AddItem (string title)
		{
			Voci.Add (title);
			if (IndexOfSelectedItem < 0)
				IndexOfSelectedItem = 0;
		}

		internal override void Descrivi (StringBuilder testo)
		{
			for (int i = 0; i < Voci.Count; i++)
				testo.AppendLine ((i == IndexOfSelectedItem ? "  (*) " : "  ( ) ") + Voci [i]);
		}
	}

	public class NSImage : NSObject
	{
		internal readonly string Nome;

		/// <summary>Throws when the file is not in the bundle, as Xamarin.Mac does when the native init fails.</summary>
		public NSImage (string fileName)
		{
			if (!File.Exists (Path.Combine (NSBundle.MainBundle.ResourcePath, fileName)))
				throw new Exception ("Could not initialize an instance of the type 'AppKit.NSImage': the native 'initWithContentsOfFile:' method returned nil.");
			Nome = fileName;
		}
	}

	public class NSImageView : NSControl
	{
		public NSImage Image { get; set; }

		internal override void Descrivi (StringBuilder testo)
		{
			testo.AppendLine ("(immagine " + Image?.Nome + ")");
		}
	}

	public class NSScrollView : NSView
	{
	}

	public class NSTextView : NSView
	{
		public string Value { get; set; } = "";

		internal override void Descrivi (StringBuilder testo)
		{
			testo.AppendLine (Value.Replace ('\r', '\n'));
		}
	}

	public class NSProgressIndicator : NSView
	{
		public double MinValue { get; set; }

		public double MaxValue { get; set; } = 100;

		public double DoubleValue { get; set; }

		internal override void Descrivi (StringBuilder testo)
		{
			var percento = MaxValue > MinValue ? (int)(100 * (DoubleValue - MinValue) / (MaxValue - MinValue)) : 0;
			testo.AppendLine ("[" + new string ('#', percento / 5).PadRight (20) + "] " + percento + "%");
		}
	}

	public enum NSAlertStyle
	{
		Critical = 2
	}

	public enum NSAlertButtonReturn : long
	{
		First = 1000
	}

	public enum NSModalResponse : long
	{
		Cancel = 0,
		OK = 1
	}

	public class NSAlert : NSObject
	{
		readonly List<string> pulsanti = new List<string> ();

		public NSAlertStyle AlertStyle { get; set; }

		public string MessageText { get; set; } = "";

		public string InformativeText { get; set; } = "";

		public void AddButton (string title)
		{
			pulsanti.Add (title);
		}

		/// <summary>Reads a button's title; an empty line or the end of the input takes the first button.</summary>
		public long RunModal ()
		{
			if (pulsanti.Count == 0)
				pulsanti.Add ("OK");
			Console.WriteLine ("*** " + MessageText + " " + InformativeText);
			Console.WriteLine (string.Join (" ", pulsanti.Select (p => "[" + p + "]")));
			while (true) {
				var risposta = NSApplication.LeggiRiga ();
				var indice = string.IsNullOrEmpty (risposta) ? 0 : pulsanti.FindIndex (p => p.Trim () == risposta);
				if (indice >= 0)
					return (long)NSAlertButtonReturn.First + indice;
			}
		}
	}

	public class NSOpenPanel : NSObject
	{
		public string Prompt { get; set; }

		public bool CanChooseFiles { get; set; }

		public bool CanChooseDirectories { get; set; }

		public bool ReleasedWhenClosed { get; set; }

		public string Filename { get; private set; }

		/// <summary>Reads a path: OK; an empty line or the end of the input cancels.</summary>
		public long RunModal ()
		{
			Console.WriteLine ("*** " + Prompt + " (percorso, vuoto per annullare)");
			Filename = NSApplication.LeggiRiga ();
			return (long)(string.IsNullOrEmpty (Filename) ? NSModalResponse.Cancel : NSModalResponse.OK);
		}
	}
}
