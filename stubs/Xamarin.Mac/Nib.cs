// Stand-in for Xamarin.Mac's nib loading: reads the part of an Interface Builder .xib that DordaVo's views use.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	static class Nib
	{
		/// <summary>
		/// Builds the views of "nome.xib", sets the File's Owner outlets on the owner, points each action whose
		/// target is the File's Owner (-2) at it, then calls the owner's AwakeFromNib.
		/// </summary>
		internal static void Carica (NSObject proprietario, string nome, NSBundle bundle)
		{
			// Reads the .xib source at run time, whereas a real app bundle carries the compiled
			// .nib.
			var documento = XDocument.Load (Path.Combine (bundle.ResourcePath, nome + ".xib"));
			var viste = new Dictionary<string, NSView> ();
			foreach (var elemento in documento.Root.Element ("objects").Elements ())
				Crea (elemento, viste, proprietario);
			var owner = documento.Descendants ("customObject").First (o => (string)o.Attribute ("id") == "-2");
			foreach (var outlet in owner.Descendants ("outlet")) {
				var proprieta = proprietario.GetType ().GetProperty ((string)outlet.Attribute ("property"),
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
				proprieta.SetValue (proprietario, viste [(string)outlet.Attribute ("destination")]);
			}
			proprietario.AwakeFromNib ();
		}

		static NSView Crea (XElement elemento, Dictionary<string, NSView> viste, NSObject proprietario)
		{
			NSView vista;
			switch (elemento.Name.LocalName) {
			case "customView":
			case "clipView":
				vista = new NSView ();
				break;
			case "textField":
				vista = new NSTextField ();
				break;
			case "button":
				vista = new NSButton ();
				break;
			case "imageView":
				vista = new NSImageView ();
				break;
			case "scrollView":
				vista = new NSScrollView ();
				break;
			case "textView":
				vista = new NSTextView ();
				break;
			case "progressIndicator":
				vista = new NSProgressIndicator ();
				break;
			case "popUpButton":
				vista = new NSPopUpButton ();
				break;
			// Elements of any other kind are dropped with everything inside them, unlike a real
			// nib, which instantiates every archived object.
			default:
				return null;
			}
			vista.Hidden = (string)elemento.Attribute ("hidden") == "YES";
			var titolo = (string)elemento.Elements ().FirstOrDefault (c => (string)c.Attribute ("key") == "cell")?.Attribute ("title") ?? "";
			if (vista is NSButton pulsante)
				pulsante.Title = titolo;
			else if (vista is NSControl campo)
				campo.StringValue = titolo;
			var azione = elemento.Element ("connections")?.Element ("action");
			// Only actions aimed at the File's Owner are connected here, while a real nib connects
			// any target.
			if (azione != null && (string)azione.Attribute ("target") == "-2") {
				((NSControl)vista).Target = proprietario;
				((NSControl)vista).Action = (string)azione.Attribute ("selector");
			}
			foreach (var figlio in elemento.Elements ().SelectMany (f => f.Name.LocalName == "subviews" ? f.Elements () : new [] { f })) {
				var sottovista = Crea (figlio, viste, proprietario);
				if (sottovista != null)
					vista.Figli.Add (sottovista);
			}
			viste [(string)elemento.Attribute ("id")] = vista;
			return vista;
		}
	}
}
