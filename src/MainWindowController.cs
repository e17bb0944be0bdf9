using AppKit;
using Foundation;

namespace DordaVo
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		NSViewController SubviewController;

		public MainWindowController () : base (new NSWindow ())
		{
			DisplaySubview (new ChooseViewController (this));
		}

		/// <summary>
		/// Shows the controller's view in the window; the controller is kept with its view.
		/// </summary>
		public void DisplaySubview (NSViewController controller)
		{
			SubviewController = controller;
			Window.ContentView = controller.View;
		}
	}
}
