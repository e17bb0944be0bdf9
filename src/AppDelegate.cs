using AppKit;
using Foundation;

namespace DordaVo
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		MainWindowController mainWindowController;

		public override void DidFinishLaunching (NSNotification notification)
		{
			// le impostazioni si caricano una volta sola, poi ogni schermata le legge da DataManager
			DataManager.Get<ISettingsManager> ().Load ();
			mainWindowController = new MainWindowController ();
			mainWindowController.Window.MakeKeyAndOrderFront (this);
		}
	}
}
