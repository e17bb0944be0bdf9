/*
 * Holds a package version's download URL, deserialized with the rest of Settings.xml.
 */
namespace DLL_MacInstaller
{
	public class Versione
	{
		public string UrlDownload { get; set; }
	}
}
