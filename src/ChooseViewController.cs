/*
 * The first screen lists every package from the shared settings in a popup. Each button stores the
 * chosen package as the selected one before changing the window's content. Installing and
 * uninstalling also record the action and the installer's folder before showing
 * InstallViewController. Disattivazione only selects the package before showing its note.
 */
using System;
using System.IO;
using AppKit;
using Foundation;

namespace DordaVo
{
	[Register ("ChooseViewController")]
	public class ChooseViewController : NSViewController
	{
		MainWindowController WindowController;

		#region Constructors
		public ChooseViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ChooseViewController (NSCoder coder) : base (coder)
		{
		}

		public ChooseViewController (MainWindowController window) : base ("ChooseView", NSBundle.MainBundle)
		{
			WindowController = window;
		}
		#endregion

		[Outlet]
		NSPopUpButton CmbPacchetti { get; set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Items are added in the order of Pacchetti, so a popup index is also an index into
			// that list.
			foreach (var pacchetto in DataManager.Get<ISettingsManager> ().Settings.Pacchetti)
				CmbPacchetti.AddItem (pacchetto.Script.Nome + " per " + pacchetto.App.Nome + " " + pacchetto.App.Versione);
		}

		// il pacchetto scelto diventa quello selezionato, che le altre schermate leggono
		Pacchetto SelezionaPacchetto ()
		{
			var settings = DataManager.Get<ISettingsManager> ().Settings;
			// Relies on that shared order: selecting item 1 picks Pacchetti[1], whatever its
			// title.
			settings.PacchettoSelezionato = settings.Pacchetti [(int)CmbPacchetti.IndexOfSelectedItem];
			return settings.PacchettoSelezionato;
		}

		void Avvia (string azione)
		{
			var pacchetto = SelezionaPacchetto ();
			pacchetto.Azione = azione;
			// la cartella che contiene l'installer
			pacchetto.CartellaBase = Path.GetDirectoryName (NSBundle.MainBundle.BundlePath);
			// Azione and CartellaBase are set before the install screen is created, so it finds
			// them already on the selected package.
			WindowController.DisplaySubview (new InstallViewController (WindowController));
		}

		[Action ("BtnInstalla_Click:")]
		void BtnInstalla_Click (NSObject sender)
		{
			Avvia ("Installazione");
		}

		[Action ("BtnDisinstalla_Click:")]
		void BtnDisinstalla_Click (NSObject sender)
		{
			Avvia ("Disinstallazione");
		}

		[Action ("BtnSpiega_Click:")]
		void BtnSpiega_Click (NSObject sender)
		{
			SelezionaPacchetto ();
			WindowController.DisplaySubview (new SpiegaDisattivazioneController (WindowController));
		}

		[Action ("BtnEsci_Click:")]
		void BtnEsci_Click (NSObject sender)
		{
			// Ends the process with exit code 1, even for a normal exit; SchermateTest expects 1.
			Environment.Exit (1);
		}
	}
}
