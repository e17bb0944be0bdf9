using DLL_MacInstaller;

namespace DordaVo
{
	public class Pacchetto
	{
		public Script Script { get; set; }
		public App App { get; set; }
		public Versione Versione { get; set; }

		// "Installazione" o "Disinstallazione"
		public string Azione { get; set; }

		// la cartella che contiene l'installer
		public string CartellaBase { get; set; }

		// 1 mostra la seconda nota di disattivazione, gli altri valori la prima
		public int PulsanteSpiega { get; set; }
	}
}
