using System.Collections.Generic;

namespace DordaVo
{
	public class Settings
	{
		public string NomeScript { get; set; }
		public string VersioneInstaller { get; set; }
		public string NomeApplicativoID { get; set; }
		public string NomeApplicativoILL { get; set; }
		public string WebInfo { get; set; }

		// percorsi delle cartelle, terminano con '/' perché il codice li unisce per concatenazione
		public string StartUpPath { get; set; }
		public string LibraryPath { get; set; }
		public string ScriptsPanelPath { get; set; }
		public string ScriptsPanelPathILL { get; set; }
		public string LibraryRegPathID { get; set; }
		public string LibraryRegPathILL { get; set; }
		public string InDesignPluginPath { get; set; }

		public List<Pacchetto> Pacchetti { get; set; }

		// il pacchetto scelto nella schermata di scelta
		public Pacchetto PacchettoSelezionato { get; set; }
	}
}
