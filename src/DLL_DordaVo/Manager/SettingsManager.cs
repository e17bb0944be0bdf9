using System.IO;
using System.Xml.Serialization;
using DordaVo;
using Foundation;

namespace DLL_DordaVo.Manager
{
	public class SettingsManager : ISettingsManager
	{
		public Settings Settings { get; private set; }

		/// <summary>
		/// Reads Settings.xml, shipped in the bundle with the program.
		/// </summary>
		public void Load ()
		{
			using (var file = File.OpenRead (Path.Combine (NSBundle.MainBundle.ResourcePath, "Settings.xml")))
				Settings = (Settings)new XmlSerializer (typeof (Settings)).Deserialize (file);
		}
	}
}
