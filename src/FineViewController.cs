/*
 * Drives the closing screen for the selected package. When the view awakes, Inizializza sets the
 * script and logo images, falling back to the generic Tools images if the package-specific ones
 * fail to load. It then fills the nib's text fields by replacing placeholder tokens with values
 * from the shared settings and the package. Only the window-controller constructor sets
 * WindowController and Pacchetto, and the menu button and Inizializza both read them. The buttons
 * exit the process, return to the chooser view, or open the info site.
 */
using Foundation;
using System;
using AppKit;

namespace DordaVo {
	public partial class FineViewController : NSViewController {
		
		#region Private Variables
		MainWindowController WindowController;
		public Pacchetto Pacchetto;
		#endregion
		
		#region Constructors
		public FineViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public FineViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		public FineViewController (MainWindowController window) 
			: base ("FineView", NSBundle.MainBundle)
			{
			Initialize ();
			WindowController = window;
			// Inizializza dereferences this package, so it has to be set by the time the view
			// awakes.
			Pacchetto = DataManager.Get<ISettingsManager>().Settings.PacchettoSelezionato;
			}
		#endregion
		
		#region Override Methods
		void Initialize ()
		{ }
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Inizializza ();
		}
		#endregion
		
		#region Private Methods
		private void Inizializza()
		{
			
			
			//Carica Immagini in Eccezzione Talmente difficilli ce ne sono
			//Carico Icona HomePage
			try{
				// The image name comes from the script name, so a script without a matching
				// resource falls into the catch and gets the Tools icon.
				ImgScript.Image = new NSImage(Pacchetto.Script.Nome + ".png");
			}catch(Exception){
				ImgScript.Image = new NSImage("Tools.png");
			}
			//Carico Logo HomePage
			try{
				ImgLogo.Image = new NSImage("logo"+ Pacchetto.Script.Nome +".png");
			}catch(Exception){
				ImgLogo.Image = new NSImage("logoTools.png");
			}
			// The nib text serves as a template. Replace leaves it unchanged when a token is
			// absent.
			TxtVersione.StringValue = TxtVersione.StringValue.Replace("!-NomeScript-!",
			                                                          DataManager.Get<ISettingsManager>().Settings.NomeScript).Replace("!-VersioneInstaller-!",
			                                                                                         DataManager.Get<ISettingsManager>().Settings.VersioneInstaller);
			TxtAzione.StringValue = TxtAzione.StringValue.Replace("!-Azione-!", Pacchetto.Azione.ToUpper());
			// InDesign packages show the NomeApplicativoID name; every other app shows
			// NomeApplicativoILL.
			if (Pacchetto == null || Pacchetto.App.Nome == "InDesign") {
				// The first ToUpper runs before "!-CC-!" is replaced, which still matches because
				// the token is already upper case. For example, "per !-NomeApplicativo-! !-CC-!"
				// with "InDesign" and version "2020" becomes "PER INDESIGN 2020".
				TxtInstPer.StringValue = TxtInstPer.StringValue.Replace("!-NomeApplicativo-!",
				                                                        DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID).ToUpper().Replace("!-CC-!",
				                                                                        Pacchetto.App.Versione).ToUpper();
				TxtInstPerSpec.StringValue = TxtInstPerSpec.StringValue.Replace("!-NomeApplicativo-!",
				                                                                DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID).ToUpper().Replace("!-CC-!",
				                                                                                Pacchetto.App.Versione).ToUpper();
			} else {
				TxtInstPer.StringValue = TxtInstPer.StringValue.Replace("!-NomeApplicativo-!",
				                                                        DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL).ToUpper().Replace("!-CC-!",
				                                                                        Pacchetto.App.Versione).ToUpper();
				TxtInstPerSpec.StringValue = TxtInstPerSpec.StringValue.Replace("!-NomeApplicativo-!",
				                                                                DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL).ToUpper().Replace("!-CC-!",
				                                                                                Pacchetto.App.Versione).ToUpper();
			}
			TxtWeb.StringValue = TxtWeb.StringValue.Replace("!-web-!",
			                                                DataManager.Get<ISettingsManager>().Settings.WebInfo);
		}
		#endregion
		
		#region Shared Methods
		/// <summary>
		/// Clicked event of the BtnEsci control.
		/// </summary>
		partial void BtnEsci_Click (NSObject sender)
		{
			// Ends the whole process with exit code 1, not just this view.
			Environment.Exit(1);
		}

		partial void BtnMenu_Click (NSObject sender)
		{
			// Swaps the window's content for a new chooser view that shares the same window
			// controller.
			WindowController.DisplaySubview (new ChooseViewController (WindowController));
		}


		partial void BtnWeb(NSObject sender) {
			System.Diagnostics.Process.Start("http://"+DataManager.Get<ISettingsManager>().Settings.WebInfo);
		}
		#endregion
	}
}
