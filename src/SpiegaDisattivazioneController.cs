/*
 * An AppKit view controller for the "SpiegaDisattivazione" screen that fills placeholder tokens in
 * its text fields with values from the settings and the selected package. It then shows exactly
 * one of two notes. Which name fills the notes depends on whether a package is selected and on
 * whether its app is InDesign. Which note shows depends on the package's PulsanteSpiega value. One
 * button returns the window to the choose screen, and the other ends the process.
 */
using System;
using CoreGraphics;
using DLL_MacInstaller;
using DLL_DordaVo.Manager;
using Foundation;

namespace DordaVo
{
	[Register("SpiegaDisattivazioneController")]
	public class SpiegaDisattivazioneController : AppKit.NSViewController
	{
		MainWindowController WindowController;
		public Pacchetto PacchettoSelezionato;
		#region Constructors

		// Called when created from unmanaged code
		public SpiegaDisattivazioneController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SpiegaDisattivazioneController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public SpiegaDisattivazioneController(MainWindowController window) : base("SpiegaDisattivazione", NSBundle.MainBundle)
		{
			Initialize();
			this.WindowController = window;
			// The package is read from settings here so that AwakeFromNib can use it when the view
			// loads; the other constructors leave it null.
			this.PacchettoSelezionato = DataManager.Get<ISettingsManager>().Settings.PacchettoSelezionato;
		}

		void Initialize()
		{
		}
		#endregion

		[Outlet]
		AppKit.NSButton BtnEsci { get; set; }

		[Outlet]
		AppKit.NSTextField TxtNote { get; set; }

		[Outlet]
		AppKit.NSTextField TxtNote2 { get; set; }

		[Outlet]
		AppKit.NSTextField TxtVersione { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Replace leaves the text unchanged when a token is absent, so the XIB text decides
			// which tokens are filled.
			TxtVersione.StringValue = TxtVersione.StringValue
				.Replace("!-NomeScript-!", DataManager.Get<ISettingsManager>().Settings.NomeScript)
				.Replace("!-VersioneInstaller-!", DataManager.Get<ISettingsManager>().Settings.VersioneInstaller);
			// The null test comes first, so App is never read on a missing package. Both cases use
			// the NomeApplicativoID name; every other app uses the NomeApplicativoILL name.
			if (PacchettoSelezionato == null || PacchettoSelezionato.App.Nome == "InDesign")
			{
				// With no package, the script name falls back to the settings NomeScript.
				TxtNote.StringValue = TxtNote.StringValue
					.Replace("!-NomeScript-!", PacchettoSelezionato?.Script.Nome ?? DataManager.Get<ISettingsManager>().Settings.NomeScript)
					.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID)
					.Replace("!-NomeApplicativoUpper-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID.ToUpper());

				TxtNote2.StringValue = TxtNote2.StringValue
					.Replace("!-NomeScript-!", PacchettoSelezionato?.Script.Nome ?? DataManager.Get<ISettingsManager>().Settings.NomeScript)
					.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoID);
			}
			else
			{
				// Here the package is known to be non-null, so Script.Nome is read directly.
				TxtNote.StringValue = TxtNote.StringValue
					.Replace("!-NomeScript-!", PacchettoSelezionato.Script.Nome)
					.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL)
					.Replace("!-NomeApplicativoUpper-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL.ToUpper());

				TxtNote2.StringValue = TxtNote2.StringValue
					.Replace("!-NomeScript-!", PacchettoSelezionato.Script.Nome)
					.Replace("!-NomeApplicativo-!", DataManager.Get<ISettingsManager>().Settings.NomeApplicativoILL);
			}

			// A value of 1 shows the second note; any other value, or no package, shows the first.
			// Exactly one note is visible.
			if (PacchettoSelezionato?.PulsanteSpiega == 1)
			{
				TxtNote2.Hidden = false;
				TxtNote.Hidden = true;
			}
			else
			{
				TxtNote2.Hidden = true;
				TxtNote.Hidden = false;
			}
		}

		[Action("BtnChiudi_Click:")]
		void BtnChiudi_Click(NSObject sender)
		{
			// WindowController is set only by the window constructor, so this depends on that
			// constructor having been used.
			WindowController.DisplaySubview(new ChooseViewController(WindowController));
		}

		[Action("BtnEsci_Click:")]
		void BtnEsci_Click(NSObject sender)
		{
			// Ends the whole process with exit code 1.
			System.Environment.Exit(1);
		}

		/// <summary>
		/// Each outlet is disposed and nulled, and the null checks make a repeated call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (BtnEsci != null)
			{
				BtnEsci.Dispose();
				BtnEsci = null;
			}

			if (TxtNote != null)
			{
				TxtNote.Dispose();
				TxtNote = null;
			}

			if (TxtNote2 != null)
			{
				TxtNote2.Dispose();
				TxtNote2 = null;
			}

			if (TxtVersione != null)
			{
				TxtVersione.Dispose();
				TxtVersione = null;
			}
		}
	}
}
