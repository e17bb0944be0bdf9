/*
 * Checks each screen's printed text and the moves between screens, driving the program through
 * Programma.Esegui with button titles and popup items as input lines. The AppKit stub prints
 * Separatore before each new screen, so an assert that spans it also checks the order of screens.
 * Leaving the program is tested in a child process, because Esci ends the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DordaVo.Tests
{
	public class SchermateTest
	{
		const string Separatore = "----------------------------------------\n";
		const string Scelta = "Scegli il pacchetto e l'operazione";

		[Fact]
		public void Avvio_MostraLaSceltaConIPacchettiDelleImpostazioni ()
		{
			// With empty input the main loop stops once the first screen is printed.
			var uscita = Programma.Esegui ("");

			Assert.Contains (Scelta + "\n  (*) Etichette per InDesign CC 2020\n  ( ) Tracciati per Illustrator CC 2019\n[Installa]", uscita);
		}

		[Theory]
		[InlineData ("Esci")]
		[InlineData ("Disattivazione\nEsci")]
		[InlineData ("Installa\nAnnulla\nEsci")]
		public void Esci_ChiudeIlProgrammaConCodice1 (string input)
		{
			// A separate mono process, since Environment.Exit would otherwise end the test runner
			// itself.
			var info = new ProcessStartInfo ("mono", Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "DordaVo.exe")) {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
			};
			using (var programma = Process.Start (info)) {
				programma.StandardInput.WriteLine (input);
				// Closing standard input ends the program's input, so it cannot wait for more
				// lines if Esci is never reached.
				programma.StandardInput.Close ();
				var uscita = programma.StandardOutput.ReadToEnd ();
				programma.WaitForExit ();

				Assert.Contains ("Etichette per InDesign CC 2020", uscita);
				Assert.Equal (1, programma.ExitCode);
			}
		}

		[Fact]
		public void Disattivazione_MostraLaNotaCheSceglieIlPacchetto_ChiudiTornaAllaScelta ()
		{
			// Opens the note for the default package, closes it, selects Tracciati, then opens the
			// note again.
			var uscita = Programma.Esegui ("Disattivazione\nChiudi\nTracciati per Illustrator CC 2019\nDisattivazione\n");

			// Etichette (InDesign) has PulsanteSpiega 1 and shows the second note; Tracciati (Illustrator) the first
			Assert.Contains (Separatore + "DordaVo versione 1.0\nPer disattivare Etichette chiudi Adobe InDesign, togli il file di Etichette " +
				"dalla cartella Startup Scripts e riapri Adobe InDesign.\n[Chiudi]\n[Esci]\n" + Separatore + Scelta, uscita);
			Assert.EndsWith (Separatore + "DordaVo versione 1.0\nPer disattivare Tracciati apri Adobe Illustrator, scegli Finestra > Utilità > Script " +
				"e sposta Tracciati fuori dalla cartella Utente. PER RIATTIVARLO RIAVVIA ADOBE ILLUSTRATOR.\n[Chiudi]\n[Esci]\n", uscita);

			// with no package selected the note names the installer's script and InDesign
			uscita = Programma.Esegui ("", () => {
				DataManager.Get<ISettingsManager> ().Load ();
				var finestra = new MainWindowController ();
				finestra.Window.MakeKeyAndOrderFront (null);
				// The note is shown without passing through the choice buttons, so
				// PacchettoSelezionato stays unset.
				finestra.DisplaySubview (new SpiegaDisattivazioneController (finestra));
			});

			Assert.EndsWith (Separatore + "DordaVo versione 1.0\nPer disattivare DordaVo apri Adobe InDesign, scegli Finestra > Utilità > Script " +
				"e sposta DordaVo fuori dalla cartella Utente. PER RIATTIVARLO RIAVVIA ADOBE INDESIGN.\n[Chiudi]\n[Esci]\n", uscita);
		}

		[Fact]
		public void Installa_SenzaCartellaDellApplicazione_AvvisaEAspetta_AnnullaTornaAllaScelta ()
		{
			// The first Annulla answers the not-found alert; the second clicks Annulla on the
			// waiting install screen, which returns to the choice.
			var uscita = Programma.Esegui ("Installa\nAnnulla\nAnnulla\n");

			// The alert button is printed as "[Seleziona ]" with its trailing space; input is
			// matched against trimmed titles.
			Assert.Contains ("*** Attenzione! Non trovo la versione di InDesign scelta: " + Path.Combine (Programma.CartellaBase, "Adobe InDesign 2020") +
				"\n[Seleziona ] [Annulla]\n" + Separatore + "(immagine Tools.png)\nDordaVo versione 1.0\nPACCHETTO PER ADOBE INDESIGN CC 2020\n" +
				"In attesa di risposta\n[                    ] 0%\n[Annulla]\n[Log] (disattivato)\n[Prosegui] (disattivato)\n[Esci]\n" + Separatore + Scelta, uscita);
		}

		[Fact]
		public void Fine_MostraCosaEStatoFatto_MenuTornaAllaScelta ()
		{
			var uscita = Programma.Esegui ("Menu\n", () => {
				DataManager.Get<ISettingsManager> ().Load ();
				var settings = DataManager.Get<ISettingsManager> ().Settings;
				// Sets by hand the selection and action that Avvia would set, so the end screen
				// has a package to report on.
				settings.PacchettoSelezionato = settings.Pacchetti [1];
				settings.PacchettoSelezionato.Azione = "Disinstallazione";
				var finestra = new MainWindowController ();
				finestra.Window.MakeKeyAndOrderFront (null);
				finestra.DisplaySubview (new FineViewController (finestra));
			});

			// Menu must lead back to the choice screen, printed right after the end screen.
			Assert.Contains (Separatore + "(immagine logoTools.png)\n(immagine Tools.png)\nDordaVo versione 1.0\nDISINSTALLAZIONE completata\n" +
				"ESEGUITA PER ADOBE ILLUSTRATOR CC 2019\nRIAVVIA ADOBE ILLUSTRATOR CC 2019 PER RENDERE EFFETTIVE LE MODIFICHE\n" +
				"Informazioni e aggiornamenti su www.example.com\n[Menu]\n[Web]\n[Esci]\n" + Separatore + Scelta, uscita);
		}
	}
}
