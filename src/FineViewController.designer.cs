using Foundation;

namespace DordaVo
{
	[Register ("FineViewController")]
	partial class FineViewController
	{
		[Outlet]
		AppKit.NSButton BtnEsci { get; set; }

		[Outlet]
		AppKit.NSButton BtnMenu { get; set; }

		[Outlet]
		AppKit.NSImageView ImgLogo { get; set; }

		[Outlet]
		AppKit.NSImageView ImgScript { get; set; }

		[Outlet]
		AppKit.NSTextField TxtAzione { get; set; }

		[Outlet]
		AppKit.NSTextField TxtInstPer { get; set; }

		[Outlet]
		AppKit.NSTextField TxtInstPerSpec { get; set; }

		[Outlet]
		AppKit.NSTextField TxtVersione { get; set; }

		[Outlet]
		AppKit.NSTextField TxtWeb { get; set; }

		[Action ("BtnEsci_Click:")]
		partial void BtnEsci_Click (Foundation.NSObject sender);

		[Action ("BtnMenu_Click:")]
		partial void BtnMenu_Click (Foundation.NSObject sender);

		[Action ("BtnWeb:")]
		partial void BtnWeb (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (BtnEsci != null) {
				BtnEsci.Dispose ();
				BtnEsci = null;
			}

			if (BtnMenu != null) {
				BtnMenu.Dispose ();
				BtnMenu = null;
			}

			if (ImgLogo != null) {
				ImgLogo.Dispose ();
				ImgLogo = null;
			}

			if (ImgScript != null) {
				ImgScript.Dispose ();
				ImgScript = null;
			}

			if (TxtAzione != null) {
				TxtAzione.Dispose ();
				TxtAzione = null;
			}

			if (TxtInstPer != null) {
				TxtInstPer.Dispose ();
				TxtInstPer = null;
			}

			if (TxtInstPerSpec != null) {
				TxtInstPerSpec.Dispose ();
				TxtInstPerSpec = null;
			}

			if (TxtVersione != null) {
				TxtVersione.Dispose ();
				TxtVersione = null;
			}

			if (TxtWeb != null) {
				TxtWeb.Dispose ();
				TxtWeb = null;
			}
		}
	}
}
