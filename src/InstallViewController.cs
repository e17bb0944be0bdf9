/*
 * Downloads an install or uninstall package as a zip, unpacks it into a scratch folder and copies
 * its folders into a host application's folder, running privileged shell commands through one
 * Authorization per step group. Control starts in AwakeFromNib, which calls Inizializza: it fills
 * the labels, resolves appPath, recreates the scratch folder and starts an asynchronous download.
 * ProgressChanged updates the bar while bytes arrive, and Completed either cleans up or hands off
 * to InstallScript. InstallScript unzips the package, deletes or copies folders through
 * TerminalCopy, TerminalCopyApp and DirectoryCopy, and finally calls installazioneTerminata to
 * enable the buttons. The paths _workPath, _zipPath, appPath and appName, the webClient and the
 * G_errori counter are shared across these steps.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Foundation;
using AppKit;
using System.Net;
using Security;
using Authorization = Security.Authorization;
using System.ComponentModel;
using System.Diagnostics;
using DordaVo.BL.Utils;

namespace DordaVo
{
	/// <summary>
	/// View controller for the install/uninstall progress screen; it moves to other screens only
	/// through WindowController.DisplaySubview.
	/// </summary>
	[Register("InstallViewController")]
	public class InstallViewController : NSViewController
	{
		/// <summary>
		/// Set only by the constructor that takes a window; the other two constructors leave it
		/// null, and every navigation call dereferences it.
		/// </summary>
		private MainWindowController WindowController;
		/// <summary>
		/// The selected package read from settings. Its Azione value picks the uninstall or install
		/// path, and its App, Script and Versione members supply URLs, names and placeholder
		/// values.
		/// </summary>
		public Pacchetto Pacchetto;
		/// <summary>
		/// Target file of the download inside _workPath; InstallScript refuses to continue if this
		/// file does not exist.
		/// </summary>
		private string _zipPath;
		/// <summary>
		/// Scratch folder under the user profile; it is removed and recreated before each download
		/// and deleted again at the end of a successful run.
		/// </summary>
		private string _workPath;

		/// <summary>
		/// Built in Inizializza from App.Nome and App.Percorso. It is also the .app bundle name
		/// opened at the end of InstallScript, which may overwrite it.
		/// </summary>
		private string appName;
		/// <summary>
		/// Root folder that every install and uninstall path is combined with; it comes from
		/// /Applications, Pacchetto.CartellaBase or a folder the user picks.
		/// </summary>
		private string appPath;

		/// <summary>
		/// Kept as a field so the Annulla and Esci buttons can call CancelAsync on the running
		/// download.
		/// </summary>
		private WebClient webClient;
		/// <summary>
		/// Each failed delete or copy adds one; any value above zero stops installazioneTerminata
		/// from moving to the next screen on its own.
		/// </summary>
		int G_errori = 0;// contatore degli eventuali errori segnalati nell'installazione
		/// <summary>
		/// Started when the download begins so ProgressChanged can divide bytes by elapsed seconds;
		/// Completed resets it.
		/// </summary>
		private Stopwatch sw = new Stopwatch();



		#region Constructors

		// Called when created from unmanaged code
		public InstallViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public InstallViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public InstallViewController(MainWindowController window) : base("InstallView", NSBundle.MainBundle)
		{
			Initialize();

			WindowController = window;
			// The package is taken from settings once, at construction, so changing the setting
			// later has no effect on this screen.
			Pacchetto = DataManager.Get<ISettingsManager>().Settings.PacchettoSelezionato;


		}

		// Shared initialization code
		void Initialize()
		{
		}

		#endregion

		#region Outlets
		/// <summary>
		/// Log container; its Hidden state is toggled by BtnLog and also decides whether the screen
		/// advances on its own.
		/// </summary>
		[Outlet]
		private NSScrollView BordDebug { get; set; }

		[Outlet]
		private NSButton BtnAnnulla { get; set; }

		[Outlet]
		private NSButton BtnEsci { get; set; }

		[Outlet]
		private NSButton BtnLog { get; set; }

		[Outlet]
		private NSButton BtnProsegui { get; set; }

		[Outlet]
		private NSImageView ImgScript { get; set; }

		[Outlet]
		private NSTextField LblInstall { get; set; }

		[Outlet]
		private NSTextField LblProgress { get; set; }

		[Outlet]
		private NSProgressIndicator PrgBar { get; set; }

		/// <summary>
		/// Accumulating log: each entry is appended with a numbered step code and ends with a
		/// carriage return.
		/// </summary>
		[Outlet]
		private NSTextView TxtDebug { get; set; }

		/// <summary>
		/// Holds a template whose !-NomeApplicativo-! and !-CC-! markers are replaced in
		/// Inizializza.
		/// </summary>
		[Outlet]
		private NSTextField TxtInstPer { get; set; }

		/// <summary>
		/// Holds a template whose !-NomeScript-! and !-VersioneInstaller-! markers are replaced in
		/// Inizializza.
		/// </summary>
		[Outlet]
		private NSTextField TxtVersione { get; set; }
		#endregion

		#region Override Methods
		/// <summary>
		/// Running Inizializza here means the whole download and install sequence starts as soon as
		/// the view's nib is loaded.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Inizializza();
		}
		#endregion

		#region Actions
		/// <summary>
		/// Cancelling the download makes WebClient raise Completed with Cancelled set, which shows
		/// an alert and removes the scratch folder; this screen then gives way to the choose
		/// screen.
		/// </summary>
		[Action("BtnAnnulla_Click:")]
		private void BtnAnnulla_Click(NSObject sender)
		{
			if (webClient != null)
			{
				webClient.CancelAsync();
			}
			WindowController.DisplaySubview(new ChooseViewController(WindowController));
		}

		/// <summary>
		/// Cancels any download and ends the process with exit code 1, so Completed may never run.
		/// </summary>
		[Action("BtnEsci_Click:")]
		private void BtnEsci_Click(NSObject sender)
		{
			if (webClient != null)
			{
				webClient.CancelAsync();
			}
			Environment.Exit(1);
		}

		[Action("BtnLog_Click:")]
		private void BtnLog_Click(NSObject sender)
		{
			BordDebug.Hidden = !BordDebug.Hidden;
		}

		/// <summary>
		/// Enabled only by installazioneTerminata, so it can be pressed only once a run has
		/// finished.
		/// </summary>
		[Action("BtnProsegui_Click:")]
		private void BtnProsegui_Click(NSObject sender)
		{
			WindowController.DisplaySubview(new FineViewController(WindowController));
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Prepares the UI, resolves the application folder and starts the download. If the user
		/// declines the folder prompt it returns before any download starts, leaving Annulla as the
		/// only way to move on.
		/// </summary>
		private void Inizializza()
		{


			// The image is named after the script; if building it throws, a fixed fallback image
			// is used instead.
			try
			{
				// carico immagine script
				ImgScript.Image = new NSImage(Pacchetto.Script.Nome + ".png");
			}
			catch (Exception)
			{
				// carico immagine script
				ImgScript.Image = new NSImage("Tools.png");
			}


			// Resets the error count so a repeated visit to this screen starts from zero.
			G_errori = 0;
			// inizialmente setto a in attesa
			LblInstall.StringValue = "In attesa di risposta";
			PrgBar.MinValue = 0;
			PrgBar.MaxValue = 100;
			

			BordDebug.Hidden = true;
			BtnAnnulla.Enabled = true;
			BtnLog.Enabled = false;
			BtnProsegui.Enabled = false;

			// Each marker in the label's existing text is replaced with the matching setting; a
			// marker that is absent leaves the text unchanged.
			TxtVersione.StringValue = TxtVersione.StringValue.Replace("!-NomeScript-!", DataManager.Get<ISettingsManager>().Settings.NomeScript);
			TxtVersione.StringValue = TxtVersione.StringValue.Replace("!-VersioneInstaller-!", DataManager.Get<ISettingsManager>().Settings.VersioneInstaller);
			// App.Nome chooses which settings name fills !-NomeApplicativo-!. Both branches then
			// put App.Versione in !-CC-! and uppercase the whole text.
			if (Pacchetto == null || Pacchetto.App.Nome == "InDesign")
				TxtInstPer.StringValue = TxtInstPer.StringValue.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID).ToUpper().Replace("!-CC-!", Pacchetto.App.Versione).ToUpper();
			else
				TxtInstPer.StringValue = TxtInstPer.StringValue.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL).ToUpper().Replace("!-CC-!", Pacchetto.App.Versione).ToUpper();

			// The name is a fixed prefix, then Nome, a space and Percorso; for example Nome "N"
			// and Percorso "P" give the prefix followed by "N P".
			appName = "Adobe " + Pacchetto.App.Nome + " " + Pacchetto.App.Percorso;

			//verifico se esiste lavversione mac dei prodotti nella stessa cartella dell'installer
			var Dir = "/Applications";
			// /Applications is tried first; only when that folder is missing is the package's
			// CartellaBase used as the parent.
			appPath = Path.Combine(Dir, appName);
			if (!Directory.Exists(appPath))
			{
				Dir = Pacchetto.CartellaBase;
				appPath = Path.Combine(Dir, appName);
			}
			else
			{
				appPath = Path.Combine("/Applications", appName);
			}
			
			
			// Neither candidate folder exists, so the user is asked to pick one. Cancelling either
			// the alert or the folder panel returns without downloading.
			if (!Directory.Exists(appPath))
			{

				//nn lo trova dalla lista quindi lo cerco sul computer               
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = "Non trovo la versione di InDesign scelta: " + appPath,
					MessageText = "Attenzione!"
				};
				alert.AddButton("Seleziona ");
				alert.AddButton("Annulla");

				// Display alert
				var result = alert.RunModal();

				// The first button added ("Seleziona") maps to NSAlertButtonReturn.First; any
				// other answer counts as cancel.
				if (result == (long)NSAlertButtonReturn.First)
				{
					// Create the File Open Panel class.
					NSOpenPanel dlg = new NSOpenPanel();
					dlg.ReleasedWhenClosed = true;
					dlg.Prompt = "Seleziona Cartella contenente " + appName;

					// Disable the selection of files in the dialog.
					dlg.CanChooseFiles = false;

					// Enable the selection of directories in the dialog.
					dlg.CanChooseDirectories = true;

					var ret = dlg.RunModal(); //Open Dialog
					if (ret == (long)NSModalResponse.OK)
					{
						// The chosen folder becomes appPath as it is, with no check that it
						// contains appName.
						appPath = dlg.Filename;
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}

			}

			// percorso temporaneo per il file zip
			_workPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "belmeLix");
			// Must come after _workPath is set and before CreateDirectory, so files left by an
			// earlier run are removed, with ownership fixed first, before the new zip arrives.
			EliminaPercorsoLavorazione();
			Directory.CreateDirectory(_workPath);

			// percorso file dove salvare il file
			_zipPath = Path.Combine(_workPath, "inst_plugin.zip");
			// An uninstall downloads from the script's uninstall URL, anything else from the
			// version URL. Both get versioneApp and versionInstaller appended with '&'.
			if (Pacchetto.Azione == "Disinstallazione")
			{
				DownloadFile(Pacchetto.Script.UrlDownloadDisinstalla + "&versioneApp=" + Pacchetto.App.Versione + "&versionInstaller=" + DataManager.Get<ISettingsManager>().Settings.VersioneInstaller, _zipPath);
			}
			else
				DownloadFile(Pacchetto.Versione.UrlDownload + "&versioneApp=" + Pacchetto.App.Versione + "&versionInstaller=" + DataManager.Get<ISettingsManager>().Settings.VersioneInstaller, _zipPath);

		}

		// racchiude un valore tra apici singoli per passarlo alla shell
		private static string ShellQuote(string value)
		{
			string prefix = "";
			if (value.StartsWith("~/", StringComparison.Ordinal))
			{
				prefix = "~/";
				value = value.Substring(2);
			}
			return prefix + "'" + value.Replace("'", "'\\''") + "'";
		}

		// assegna il percorso all'utente: solo lui può scriverci, gli altri leggono
		private static string AssegnaUtente(string percorso)
		{
			return "chown -R " + ShellQuote(Environment.UserName) + " " + ShellQuote(percorso) + " && chmod -R 755 " + ShellQuote(percorso);
		}

		/// <summary>
		/// Removes the scratch folder if it exists, first running a privileged chown so the current
		/// user can delete what earlier root-run commands created.
		/// </summary>
		private void EliminaPercorsoLavorazione()
		{
			// prima di eliminare il percorso di lavorazione, provo ad assegna i privilegi all'utente
			if (Directory.Exists(_workPath))
			{
				AuthorizationFlags myFlags = AuthorizationFlags.Defaults;
				using (Authorization auth = Authorization.Create(myFlags))
				{
					// sh -c receives the whole command as one argument; log entries elsewhere
					// print this argument with its double quotes stripped.
					string[] strMsg = new string[] { "-c", "\"\"" + AssegnaUtente(_workPath) + "\"\"" };
					int i = auth.ExecuteWithPrivileges("/bin/sh", myFlags, strMsg);

					// Only a Canceled status counts as refusal. That branch still tries the delete
					// and then returns, and any other status goes straight to the delete.
					if (i == (int)AuthorizationStatus.Canceled)//Privilegi di autorizzazione non correttamente inseriti
					{
						TxtDebug.Value = TxtDebug.Value + "(100) - Privilegi di autorizzazione non correttamente inseriti" + '\r';

						var alert = new NSAlert()
						{
							AlertStyle = NSAlertStyle.Critical,
							InformativeText = "Privilegi di autorizzazione non correttamente inseriti",
							MessageText = "Attenzione!"
						};
						// Display alert
						alert.RunModal();


						if (Directory.Exists(_workPath))
						{
							var tmpPath = new DirectoryInfo(_workPath);
							tmpPath.Delete(true);
						}
						return;
					}
					else
					{
						var tmpPath = new DirectoryInfo(_workPath);
						tmpPath.Delete(true);
					}
				}
			}
		}

		/// <summary>
		/// Starts an asynchronous download whose outcome arrives through Completed. The catch
		/// covers only errors thrown while starting; network failures reach Completed as e.Error.
		/// </summary>
		private void DownloadFile(string urlAddress, string location)
		{
			using (webClient = new MyWebClient())
			{
				// Attach event handlers
				webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
				webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);

				// Starts the download				
				var uri = urlAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase) == true ? new Uri(urlAddress) : new Uri("https://" + urlAddress);

				// Started before the request so elapsed time covers the whole transfer.
				sw.Start();
				LblInstall.StringValue = "Download pacchetto";
				try
				{
					webClient.DownloadFileAsync(uri, location);
				}
				catch (Exception ex)
				{
					var alert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Critical,
						InformativeText = "Impossibile scaricare il pacchetto di installazione, controlla la connessione a Internet",
						MessageText = "Attenzione!"
					};
					// Display alert
					alert.RunModal();
					Console.WriteLine(ex.Message);
				}
			}
		}

		/// <summary>
		/// Runs for each progress report and refreshes the bar and the text label from the byte
		/// counts.
		/// </summary>
		private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Calculate download speed and output it to labelSpeed.
			string speedText = string.Format("{0} kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00"));

			// Update the progressbar percentage only when the value is not the same.
			PrgBar.DoubleValue = e.ProgressPercentage;

			// For example 5,242,880 bytes of 10,485,760 gives "50% 5.00 MB di 10.00 MB", with the
			// decimal separator taken from the current culture.
			string percentText = e.ProgressPercentage.ToString() + "%";
			string MBytezText = string.Format("{0} MB di {1} MB", (e.BytesReceived / 1024d / 1024d).ToString("0.00"), (e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00"));
			LblProgress.StringValue = percentText + " " + MBytezText;
		}

		/// <summary>
		/// Handles the three ways a download ends: cancelled, failed or finished. Only a finished
		/// download moves on to InstallScript.
		/// </summary>
		private void Completed(object sender, AsyncCompletedEventArgs e)
		{
			sw.Reset();

			// A cancel deletes the scratch folder but does not navigate; BtnAnnulla already
			// navigates, while the error branch below does so itself.
			if (e.Cancelled == true)
			{


				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = "Scaricamento pacchetto di installazione annullato",
					MessageText = "Attenzione!"
				};
				// Display alert
				alert.RunModal();

				Console.WriteLine("Download has been canceled.");
				EliminaPercorsoLavorazione();
			}
			else if (e.Error != null)
			{
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = "Impossibile scaricare il pacchetto di installazione, controlla la connessione a Internet",
					MessageText = "Attenzione!"
				};
				// Display alert
				alert.RunModal();

				Console.WriteLine(e.Error.Message);
				EliminaPercorsoLavorazione();
				WindowController.DisplaySubview(new ChooseViewController(WindowController));
			}
			else
			{
				Console.WriteLine("Download completed!");
				InstallScript();
			}
		}

		/// <summary>
		/// Installs or uninstalls from the downloaded zip, using one Authorization for every
		/// privileged command. A missing zip, a refused prompt or an invalid uninstall package
		/// return early; the first two skip installazioneTerminata and the refused prompt navigates
		/// back, so the buttons remain as Inizializza left them.
		/// </summary>
		private void InstallScript()
		{
			if (!File.Exists(_zipPath))
			{
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Critical,
					InformativeText = "Pacchetto di installazione non trovato",
					MessageText = "Attenzione!"
				};
				// Display alert
				alert.RunModal();

				return;
			}

			// scompatto il pacchetto nella directory temporanea
			if (Pacchetto.Azione == "Disinstallazione")
				LblInstall.StringValue = "Disinstallazione pacchetto";
			else
				LblInstall.StringValue = "Installazione pacchetto";

			// ottengo i privilegi di amministratore per poter leggere e scrivere file in / applications
			string pathOld = "";
			string pathNew = "";
			string[] strargs;
			AuthorizationFlags myFlags = AuthorizationFlags.Defaults;

			// A single authorization object serves every privileged command in this run.
			using (Authorization auth = Authorization.Create(myFlags))
			{
				strargs = new string[] { "-c", "\"\"" + AssegnaUtente(_workPath) + "\"\"" };
				// Makes the user owner of the scratch folder before anything is unzipped there.
				int i = auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);

				// A cancelled prompt sends the user back to the choose screen and removes the
				// scratch folder before returning.
				if (i == (int)AuthorizationStatus.Canceled)//Privilegi di autorizzazione non correttamente inseriti
				{
					TxtDebug.Value = TxtDebug.Value + "(110) - Privilegi di autorizzazione non correttamente inseriti" + '\r';

					var alert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Critical,
						InformativeText = "Privilegi di autorizzazione non correttamente inseriti",
						MessageText = "Attenzione!"
					};
					// Display alert
					alert.RunModal();

					WindowController.DisplaySubview(new ChooseViewController(WindowController));

					if (Directory.Exists(_workPath))
					{
						var tmpPath = new DirectoryInfo(_workPath);
						tmpPath.Delete(true);
					}
					return;
				}
				else
				{
					TxtDebug.Value = TxtDebug.Value + "(120) -" + strargs[1].Replace("\"", "") + '\r';

					TxtDebug.Value = TxtDebug.Value + "(130) -Decompressione pacchetto" + '\r';
					// -o lets unzip overwrite existing files without prompting, so the extraction
					// never waits for input.
					strargs = new string[] { "-c", "\"\"unzip -o " + ShellQuote(_zipPath) + " -d " + ShellQuote(_workPath) + "\"\"" };
					auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
					TxtDebug.Value = TxtDebug.Value + "(140) -" + strargs[1].Replace("\"", "") + '\r';

					if (Pacchetto.Azione == "Disinstallazione")
					{
						// attendo che il file compressi sia presente e/o decompresso
						for (int r = 0; !Directory.Exists(Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath)) && r < 5; r++)
						{
							System.Threading.Thread.Sleep(1000);
						}

						if (!Directory.Exists(Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath)))
						{
							var alert = new NSAlert()
							{
								AlertStyle = NSAlertStyle.Critical,
								InformativeText = "Pacchetto di non valido",
								MessageText = "Attenzione!"
							};
							// Display alert
							alert.RunModal();

							return;
						}

						// prima di partire devo aggiornare i permessi alla cartella di lavoro
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(_workPath) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);

						TxtDebug.Value = TxtDebug.Value + "(150) -" + strargs[1].Replace("\"", "") + '\r';

						// Disinstalla is a '|'-separated list. An entry containing !-LibraryPath-!
						// is used after replacement alone; any other entry has its placeholders
						// replaced, using the ILL settings when App.Nome selects it, and is
						// combined with appPath. For example "!-StartUpPath-!/F" with StartUpPath
						// S gives appPath/S/F, and an entry that becomes absolute ignores appPath
						// under Path.Combine.
						string[] removePath = Pacchetto.Script.Disinstalla.Split('|');
						for (int i1 = 0; i1 < removePath.Length; i1++)
						{
							string pathAdd = "";
							if (removePath[i1].IndexOf("!-LibraryPath-!") > -1)
							{
								pathAdd = removePath[i1].Replace("!-LibraryPath-!", DataManager.Get<ISettingsManager>().Settings.LibraryPath);
							}
							else
							{
								if (Pacchetto.App.Nome == "Illustrator")
								{

									pathAdd = Path.Combine(appPath, removePath[i1].Replace("!-ScriptsPanelPath-!", DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPathILL).Replace("!-StartUpPath-!", DataManager.Get<ISettingsManager>().Settings.StartUpPath));
								}
								else
								{
									pathAdd = Path.Combine(appPath, removePath[i1].Replace("!-ScriptsPanelPath-!", DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPath).Replace("!-StartUpPath-!", DataManager.Get<ISettingsManager>().Settings.StartUpPath));
								}
							}
							DirectoryInfo di = new DirectoryInfo(pathAdd);
							// Only directories are checked, so an entry naming a file is logged as
							// not existing; failed deletes add to G_errori.
							if (di.Exists)
							{
								// prima di partire devo aggiornare i permessi alla cartella di lavoro
								strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathAdd) + "\"\"" };
								auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);

								TxtDebug.Value = TxtDebug.Value + "(160) -" + strargs[1].Replace("\"", "") + '\r';

								try
								{
									di.Delete(true);
									TxtDebug.Value = TxtDebug.Value + "(170) -Ok! - Cancello:  " + pathAdd + '\r';
								}
								catch (Exception ex)
								{
									TxtDebug.Value = TxtDebug.Value + "(180) -Errore! - Cancello:  " + pathAdd + " - " + ex.ToString() + '\r';
									G_errori++;
								}
							}
							else
							{
								TxtDebug.Value = TxtDebug.Value + "(190) -Info (cartella non esiste) - Cancello:  " + pathAdd + '\r';
							}
						}

						// After the removals, a StartUpPath folder in the package, if there is
						// one, is copied into the application.
						pathOld = Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath);
						pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath);
						// ok copio i file
						if (Directory.Exists(pathOld))
						{
							TerminalCopy(pathOld, pathNew, auth);
						}
					}
					else
					{
						// attendo che il file compressi sia presente e/o decompresso
						if (Pacchetto.App.Nome == "Illustrator")
						{
							for (int r = 0; !Directory.Exists(Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPathILL)) && r < 5; r++)
							{
								System.Threading.Thread.Sleep(1000);
							}
						}
						else
						{
							for (int r = 0; !Directory.Exists(Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPath)) && r < 5; r++)
							{
								System.Threading.Thread.Sleep(1000);
							}
						}

						// prima di partire devo aggiornare i permessi alla cartella di lavoro
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(_workPath) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(200) -" + strargs[1].Replace("\"", "") + '\r';

						// Picks the library registration folder to hand to the user. For the other
						// app it is created first with plain mkdir, and whichever command strargs
						// holds is then run.
						if (Pacchetto == null || Pacchetto.App.Nome == "InDesign")
						{
							// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
							// installato su cc 2019
							strargs = new string[] { "-c", "\"\"" + AssegnaUtente(DataManager.Get<ISettingsManager>().Settings.LibraryRegPathID) + "\"\"" };
						}
						else
						{
							// devo verificare se esiste la cartella secondo livello di illustrator
							var Directory2 = new DirectoryInfo(DataManager.Get<ISettingsManager>().Settings.LibraryRegPathILL);
							if (Directory2.Exists == false)
							{
								// provo a creare la cartella
								strargs = new string[] { "-c", "\"\"mkdir " + ShellQuote(DataManager.Get<ISettingsManager>().Settings.LibraryRegPathILL) + "\"\"" };
								auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
							}

							strargs = new string[] { "-c", "\"\"" + AssegnaUtente(DataManager.Get<ISettingsManager>().Settings.LibraryRegPathILL) + "\"\"" };
						}
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(210) -" + strargs[1].Replace("\"", "") + '\r';

						// Source and target of the scripts panel copy; both are given to the user
						// before TerminalCopy runs.
						if (Pacchetto.App.Nome == "Illustrator")
						{
							pathOld = Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPathILL);
							pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPathILL);
						}
						else
						{
							pathOld = Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPath);
							pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.ScriptsPanelPath);
						}


						// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
						// installato su cc 2019
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathOld) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(220) -" + strargs[1].Replace("\"", "") + '\r';

						// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
						// installato su cc 2019
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathNew) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(230) -" + strargs[1].Replace("\"", "") + '\r';

						// ok copio i file
						if (Directory.Exists(pathOld))
						{
							TerminalCopy(pathOld, pathNew, auth);
						}

						// copio startup
						pathOld = Path.Combine(_workPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath);
						pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.StartUpPath);

						// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
						// installato su cc 2019
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathOld) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(240) -" + strargs[1].Replace("\"", "") + '\r';

						// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
						// installato su cc 2019
						strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathNew) + "\"\"" };
						auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
						TxtDebug.Value = TxtDebug.Value + "(250) -" + strargs[1].Replace("\"", "") + '\r';

						// ok copio i file
						if (Directory.Exists(pathOld))
						{
							TerminalCopy(pathOld, pathNew, auth);
						}

						// copio libreria
						pathOld = Path.Combine(_workPath, "Library/");
						if (Directory.Exists(pathOld))
						{
							pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.LibraryPath);

							// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
							// installato su cc 2019
							strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathNew) + "\"\"" };
							auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
							TxtDebug.Value = TxtDebug.Value + "(260) -" + strargs[1].Replace("\"", "") + '\r';

							// ok copio i file
							TerminalCopy(pathOld, pathNew, auth);
						}

						// copio TellaBexManager.app
						pathOld = Path.Combine(_workPath, "TellaBexManager.app");
						if (Directory.Exists(pathOld))
						{
							pathNew = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

							// ok copio i file
							TerminalCopyApp(pathOld, pathNew, auth, "TellaBexManager.app");
							string path_app = pathNew + "/TellaBexManager.app";
							for (int r = 0; !Directory.Exists(path_app) && r < 5; r++)
							{
								System.Threading.Thread.Sleep(1000);
							}

							TerminalCopyApp(pathOld, pathNew, auth, "TellaBexManager.app");
						}

						// copio plug in
						pathOld = Path.Combine(_workPath, "InDesignPlugin/");
						if (Directory.Exists(pathOld))
						{
							pathNew = Path.Combine(appPath, DataManager.Get<ISettingsManager>().Settings.InDesignPluginPath);

							// devo assegnare i privilegi giusti alla cartella di installazione, altrimenti non parte
							// installato su cc 2019
							strargs = new string[] { "-c", "\"\"" + AssegnaUtente(pathNew) + "\"\"" };
							auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
							TxtDebug.Value = TxtDebug.Value + "(260) -" + strargs[1].Replace("\"", "") + '\r';

							// decompresso il plug in prima di copiarlo
							string[] arrFile = Directory.GetFiles(pathOld, "*.zip", SearchOption.TopDirectoryOnly);
							foreach (string pathFile in arrFile)
							{
								strargs = new string[] { "-c", "\"\"unzip -o " + ShellQuote(pathFile) + " -d " + ShellQuote(pathOld) + "\"\"" };
								auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
								// per sicurezza provo ad attendere 5 secondi
								string pathTestFile = pathFile.Replace(".zip", "");
								for (int r = 0; !Directory.Exists(pathTestFile) && r < 5; r++)
								{
									System.Threading.Thread.Sleep(1000);
								}
								File.Delete(pathFile);
							}

							// ok copio i file
							TerminalCopy(pathOld, pathNew, auth);
						}
					}

					// riesco a far partire illustrator solo se installo il plug mr
					if (appName == "Adobe Illustrator CC 2019")
					{
						//quando parte per l'aggiornamento del plug mr, il nome del file .app di illustra è diversao, quindi ciclo aspetto
						appName = "Adobe Illustrator";
					}

					// una volta decompresso provo ad aprire la directory o il file principale per attivare l'autorizzazione
					string applicazioneAvvia = Path.Combine(appPath, appName + ".app");
					strargs = new string[] { "-c", "\"\"open " + ShellQuote(applicazioneAvvia) + "\"\"" };
					auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);

					// posso cancellare la directory temporanea
					DirectoryInfo workPath = new DirectoryInfo(_workPath);

					if (workPath.Exists)
					{
						try
						{
							workPath.Delete(true);
							TxtDebug.Value = TxtDebug.Value + "(270) -Ok! - Cancello:  " + _workPath + '\r';

						}
						catch (Exception ex)
						{
							TxtDebug.Value = TxtDebug.Value + "(280) -Errore! - Cancello:  " + _workPath + " - " + ex.ToString() + '\r';
							G_errori++;
						}
					}
					// The label starts with the Azione value; when errors were counted, a count
					// and a pointer to the log are appended.
					LblInstall.StringValue = Pacchetto.Azione + " pacchetto eseguita correttamente";

					if (G_errori > 0)
					{
						LblInstall.StringValue = LblInstall.StringValue + "Sono stati rilevati " + G_errori + " problemi, verifica il log";
					}
				}
			}
			// setto i pulsanti
			installazioneTerminata();
		}

		/// <summary>
		/// Disables Annulla and enables Log and Prosegui. The screen advances on its own only with
		/// zero errors and the log hidden, so a user who opened the log stays here to read it.
		/// </summary>
		private void installazioneTerminata()
		{
			BtnAnnulla.Enabled = false;
			BtnLog.Enabled = true;
			BtnProsegui.Enabled = true;
			if (G_errori == 0 && BordDebug.Hidden)// non apro il log se eravamo in debug
			{
				// vado automaticamente avanti se non ci sono errori
				WindowController.DisplaySubview(new FineViewController(WindowController));
			}
		}

		/// <summary>
		/// For each top-level subfolder of srcPath, the same-named folder under destPath is given
		/// to the user and deleted. The source is then copied recursively and the target is given
		/// to the user again. Names are joined to destPath by plain concatenation, so "/a/b/" and
		/// "c" give "/a/b/c"; top-level files and other extra content already in the target are not
		/// removed.
		/// </summary>
		private void TerminalCopy(string srcPath, string destPath, Authorization auth)
		{
			AuthorizationFlags myFlags = AuthorizationFlags.Defaults;
			string[] strargs;
			if (Directory.Exists(srcPath))
			{
				// cancello quello vecchio prima
				DirectoryInfo[] folders = new DirectoryInfo(srcPath).GetDirectories("*");

				foreach (var folder in folders)
				{
					strargs = new string[] { "-c", "\"\"" + AssegnaUtente(destPath + folder.Name) + "\"\"" };
					auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);

					TxtDebug.Value = TxtDebug.Value + "(290) -" + strargs[1].Replace("\"", "") + '\r';


					var tmpPath = new DirectoryInfo(destPath + folder.Name);
					if (tmpPath.Exists)
					{
						try
						{
							tmpPath.Delete(true);
							TxtDebug.Value = TxtDebug.Value + "(300) -Ok! - Cancello:  " + destPath + folder.Name + '\r';
						}
						catch (Exception ex)
						{
							TxtDebug.Value = TxtDebug.Value + "(310) -Errore! - Cancello:  " + destPath + folder.Name + " - " + ex.ToString() + '\r';
							G_errori++;
						}
					}
					else
					{
						TxtDebug.Value = TxtDebug.Value + "(320) -Info (cartella non esiste) - Cancello:  " + destPath + folder.Name + '\r';
					}
				}

				//aggiorno i permessi del percorso
				strargs = new string[] { "-c", "\"\"" + AssegnaUtente(srcPath) + "\"\"" };
				auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
				TxtDebug.Value = TxtDebug.Value + "(330) -" + strargs[1].Replace("\"", "") + '\r';

				// Runs as the current user, which is why both ends were given to the user first.
				DirectoryCopy(srcPath, destPath, true);
				TxtDebug.Value = TxtDebug.Value + "(340) -Ok! - Copio:  " + srcPath + " in " + destPath + '\r';


				//aggiorno nuovamente i permessi in destinazione
				strargs = new string[] { "-c", "\"\"" + AssegnaUtente(destPath) + "\"\"" };
				auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
				TxtDebug.Value = TxtDebug.Value + "(350) -" + strargs[1].Replace("\"", "") + '\r';
			}
		}

		/// <summary>
		/// Replaces a bundle folder: chown and delete destPath/nome, then cp -a the source into
		/// destPath. The copy lands as destPath plus the source folder's own name, and the result
		/// is checked under nome. A copy still missing after about five seconds counts as one
		/// error.
		/// </summary>
		private void TerminalCopyApp(string srcPath, string destPath, Authorization auth, string nome)
		{
			AuthorizationFlags myFlags = AuthorizationFlags.Defaults;
			string[] strargs;
			if (Directory.Exists(srcPath))
			{
				//aggiorno i permessi del percorso
				strargs = new string[] { "-c", "\"\"" + AssegnaUtente(destPath + "/" + nome) + "\"\"" };
				auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
				TxtDebug.Value = TxtDebug.Value + "(360) -" + strargs[1].Replace("\"", "") + '\r';

				string destApp = destPath + "/" + nome;
				var tmpPath = new DirectoryInfo(destApp);
				if (tmpPath.Exists)
				{
					try
					{
						tmpPath.Delete(true);
						TxtDebug.Value = TxtDebug.Value + "(370) -Ok! - Cancello App:  " + destApp + '\r';
					}
					catch (Exception ex)
					{
						TxtDebug.Value = TxtDebug.Value + "(380) -Errore! - Cancello App:  " + destApp + " - " + ex.ToString() + '\r';
						G_errori++;
					}
				}
				else
				{
					TxtDebug.Value = TxtDebug.Value + "(390) -Info (app non esiste)! - Cancello App:  " + destApp + '\r';
				}

				// in questa versione di copia non copio le directory ma il file intero, anche se il problema potrebbe essere la rimozione di quello vecchio
				strargs = new string[] { "-c", "\"\"cp -a " + ShellQuote(srcPath) + " " + ShellQuote(destPath) + "\"\"" };
				auth.ExecuteWithPrivileges("/bin/sh", myFlags, strargs);
				var tmpDestApp2 = new DirectoryInfo(destApp);
				for (int r = 0; !Directory.Exists(destApp) && r < 5; r++)
				{
					System.Threading.Thread.Sleep(1000);
				}


				if (tmpDestApp2.Exists)
				{
					TxtDebug.Value = TxtDebug.Value + "(400) -Ok! - Copio App:  " + srcPath + " in " + destApp + '\r';
				}
				else
				{
					TxtDebug.Value = TxtDebug.Value + "(410) -Errore! - Copio App:  " + srcPath + " in " + destApp + '\r';
					G_errori++;
				}
			}
		}

		/// <summary>
		/// Recursively copies files and subfolders, creating targets as needed and overwriting
		/// files with the same name; files already in the target but absent from the source are
		/// kept.
		/// </summary>
		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			AuthorizationFlags myFlags = AuthorizationFlags.Defaults;

			using (Authorization auth = Authorization.Create(myFlags))
			{
				DirectoryInfo dir = new DirectoryInfo(sourceDirName);
				DirectoryInfo[] dirs = dir.GetDirectories();
				if (!dir.Exists)
				{
					// A missing source is reported with this exception, which callers here do not
					// catch.
					throw new DirectoryNotFoundException(
						"Source directory does not exist or could not be found: "
						+ sourceDirName);
				}

				if (!Directory.Exists(destDirName))
				{
					Directory.CreateDirectory(destDirName);
				}
				// copiamo tutti i file in destinazione
				FileInfo[] files = dir.GetFiles();
				foreach (FileInfo file in files)
				{
					string temppath = Path.Combine(destDirName, file.Name);
					file.CopyTo(temppath, true);
				}

				// If copying subdirectories, copy them and their contents to new location.
				if (copySubDirs)
				{
					foreach (DirectoryInfo subdir in dirs)
					{
						string temppath = Path.Combine(destDirName, subdir.Name);
						DirectoryCopy(subdir.FullName, temppath, copySubDirs);
					}
				}
			}
		}

		/// <summary>
		/// Disposes each outlet wrapper and clears its property, so code running afterwards sees
		/// null instead of a disposed object.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (BordDebug != null)
			{
				BordDebug.Dispose();
				BordDebug = null;
			}

			if (BtnAnnulla != null)
			{
				BtnAnnulla.Dispose();
				BtnAnnulla = null;
			}

			if (BtnEsci != null)
			{
				BtnEsci.Dispose();
				BtnEsci = null;
			}

			if (BtnLog != null)
			{
				BtnLog.Dispose();
				BtnLog = null;
			}

			if (BtnProsegui != null)
			{
				BtnProsegui.Dispose();
				BtnProsegui = null;
			}

			if (ImgScript != null)
			{
				ImgScript.Dispose();
				ImgScript = null;
			}

			if (LblInstall != null)
			{
				LblInstall.Dispose();
				LblInstall = null;
			}

			if (LblProgress != null)
			{
				LblProgress.Dispose();
				LblProgress = null;
			}

			if (PrgBar != null)
			{
				PrgBar.Dispose();
				PrgBar = null;
			}

			if (TxtDebug != null)
			{
				TxtDebug.Dispose();
				TxtDebug = null;
			}

			if (TxtInstPer != null)
			{
				TxtInstPer.Dispose();
				TxtInstPer = null;
			}

			if (TxtVersione != null)
			{
				TxtVersione.Dispose();
				TxtVersione = null;
			}
		}
		#endregion
	}
}
