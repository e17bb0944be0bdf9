namespace DLL_MacInstaller
{
	public class Script
	{
		public string Nome { get; set; }
		public string UrlDownloadDisinstalla { get; set; }

		// cartelle da rimuovere, separate da '|', con i segnaposto !-ScriptsPanelPath-!, !-StartUpPath-!, !-LibraryPath-!
		public string Disinstalla { get; set; }
	}
}
