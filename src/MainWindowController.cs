using AppKit;
using Foundation;

namespace DordaVo
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		public MainWindowController () : base (new NSWindow ())
		{
			DisplaySubview (new ChooseViewController (this));
		}

		/// <summary>
		/// Shows the controller's view in the window.
		/// </summary>
		public void DisplaySubview (NSViewController controller)
		{
			Window.ContentView = controller.View;
		}
	}
}
