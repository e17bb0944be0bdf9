// Stand-in for Xamarin.Mac's Foundation: only the members that DordaVo calls.
using System;
using System.IO;

namespace Foundation
{
	public class NSObject : IDisposable
	{
		public virtual void AwakeFromNib ()
		{
		}

		public void Dispose ()
		{
		}
	}

	public class NSCoder : NSObject
	{
	}

	public class NSNotification : NSObject
	{
	}

	/// <summary>
	/// The bundle is the program's folder: its resources (xib, images, settings) lie beside the executable.
	/// </summary>
	public class NSBundle : NSObject
	{
		public static readonly NSBundle MainBundle = new NSBundle ();

		public string BundlePath {
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar); }
		}

		public string ResourcePath {
			get { return BundlePath; }
		}
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
		}
	}

	[AttributeUsage (AttributeTargets.All)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}
}
