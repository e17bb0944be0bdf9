/*
 * Runs whole install and uninstall flows through Programma.Esegui, typing button titles and popup
 * items as input lines. Each test then checks the files left on disk and the printed screens. Each
 * test first creates the application folder under Programma.CartellaBase, or a temp folder to
 * choose, so the program either finds the application or asks for a folder. Dispose removes all
 * three folders, so no installed files carry over between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DordaVo.Tests
{
	/// <summary>
	/// Installs and uninstalls through the package server that test.sh starts on localhost:8443.
	/// </summary>
	public class InstallazioneTest : IDisposable
	{
		/// <summary>
		/// The exact path the program looks up for the InDesign package; SchermateTest shows it in
		/// the not-found alert.
		/// </summary>
		readonly string cartellaInDesign = Path.Combine (Programma.CartellaBase, "Adobe InDesign 2020");
		readonly string cartellaIllustrator = Path.Combine (Programma.CartellaBase, "Adobe Illustrator CC 2019");
		/// <summary>
		/// Lies outside the place the program searches, so it can only be reached by typing its
		/// path into the folder panel.
		/// </summary>
		readonly string cartellaScelta = Path.Combine (Path.GetTempPath (), "DordaVo scelta");

		public void Dispose ()
		{
			// xUnit makes a new instance for each test and disposes it afterwards, so this cleanup
			// runs after every test; the delete is recursive because installs leave nested
			// folders.
			foreach (var cartella in new [] { cartellaInDesign, cartellaIllustrator, cartellaScelta })
				if (Directory.Exists (cartella))
					Directory.Delete (cartella, true);
		}

		[Fact]
		public void Installa_InDesign_CopiaIFileNellApplicazione ()
		{
			Directory.CreateDirectory (cartellaInDesign);

			// The popup selects its first item when filled, so this single line clicks Installa
			// for the InDesign package.
			var uscita = Programma.Esegui ("Installa\n");

			Assert.True (File.Exists (Path.Combine (cartellaInDesign, "Scripts/Scripts Panel/Etichette/Etichette.jsx")), uscita);
			Assert.True (File.Exists (Path.Combine (cartellaInDesign, "Scripts/Startup Scripts/Etichette avvio.jsx")), uscita);
			Assert.False (Directory.Exists (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), "belmeLix")));
			// The stub draws 20 '#' at 100%, so this proves the download finished.
			Assert.Contains ("Download pacchetto\n[####################] 100%\n", uscita);
			Assert.Contains ("INSTALLAZIONE completata\nESEGUITA PER ADOBE INDESIGN CC 2020\n", uscita);
			// only the user may write in the installed folders
			var stat = Process.Start (new ProcessStartInfo ("stat", "-c %a '" + cartellaInDesign + "/Scripts/Scripts Panel/Etichette'") {
				UseShellExecute = false, RedirectStandardOutput = true
			});
			// stat -c %a prints the octal mode: 755 is rwx for the owner and r-x for group and
			// others.
			Assert.Equal ("755", stat.StandardOutput.ReadToEnd ().Trim ());
		}

		[Fact]
		public void Installa_PacchettoCheIlServerNonHa_AvvisaETornaAllaScelta ()
		{
			Directory.CreateDirectory (cartellaInDesign);

			// Replaces AppDelegate's startup. Settings must be loaded first, since Load replaces
			// them. Then the first package's URL is pointed at a name with no folder on the
			// server, which answers 404.
			var uscita = Programma.Esegui ("Installa\n", () => {
				DataManager.Get<ISettingsManager> ().Load ();
				DataManager.Get<ISettingsManager> ().Settings.Pacchetti [0].Versione.UrlDownload = "https://localhost:8443/mancante?script=mancante";
				new MainWindowController ().Window.MakeKeyAndOrderFront (null);
			});

			Assert.Contains ("*** Attenzione! Impossibile scaricare il pacchetto di installazione, controlla la connessione a Internet\n", uscita);
			// EndsWith, because after the alert the choice screen must be the last one printed.
			Assert.EndsWith ("Scegli il pacchetto e l'operazione\n  (*) Etichette per InDesign CC 2020\n  ( ) Tracciati per Illustrator CC 2019\n" +
				"[Installa]\n[Disinstalla]\n[Disattivazione]\n[Esci]\n", uscita);
		}

		[Fact]
		public void Installa_Illustrator_CopiaLoScriptNellaSuaCartella ()
		{
			Directory.CreateDirectory (cartellaIllustrator);

			// The first line selects the Illustrator package in the popup; the second then clicks
			// Installa.
			var uscita = Programma.Esegui ("Tracciati per Illustrator CC 2019\nInstalla\n");

			Assert.True (File.Exists (Path.Combine (cartellaIllustrator, "Presets.localized/it_IT/Script/Tracciati/Tracciati.jsx")), uscita);
			Assert.Contains ("INSTALLAZIONE completata\nESEGUITA PER ADOBE ILLUSTRATOR CC 2019\n", uscita);
		}

		[Fact]
		public void Disinstalla_InDesign_RimuoveLoScriptECopiaLAvvio ()
		{
			// A fake installed script for the uninstall to remove.
			var script = Path.Combine (cartellaInDesign, "Scripts/Scripts Panel/Etichette");
			Directory.CreateDirectory (script);
			File.WriteAllText (Path.Combine (script, "Etichette.jsx"), "");

			var uscita = Programma.Esegui ("Disinstalla\n");

			Assert.False (Directory.Exists (script), uscita);
			Assert.True (File.Exists (Path.Combine (cartellaInDesign, "Scripts/Startup Scripts/Etichette rimozione.jsx")), uscita);
			Assert.Contains ("DISINSTALLAZIONE completata\nESEGUITA PER ADOBE INDESIGN CC 2020\n", uscita);
		}

		[Fact]
		public void Installa_SenzaCartellaDellApplicazione_InstallaNellaCartellaScelta ()
		{
			Directory.CreateDirectory (cartellaScelta);

			// No InDesign folder exists, so an alert offers Seleziona; the third line answers the
			// open panel with the path of the folder to install into.
			var uscita = Programma.Esegui ("Installa\nSeleziona\n" + cartellaScelta + "\n");

			Assert.Contains ("*** Seleziona Cartella contenente Adobe InDesign 2020", uscita);
			Assert.True (File.Exists (Path.Combine (cartellaScelta, "Scripts/Scripts Panel/Etichette/Etichette.jsx")), uscita);
			Assert.Contains ("INSTALLAZIONE completata", uscita);
		}
	}
}
