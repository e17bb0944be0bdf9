namespace DLL_MacInstaller
{
	public class App
	{
		public string Nome { get; set; }
		public string Versione { get; set; }

		// la cartella dell'applicazione è "Adobe <Nome> <Percorso>"
		public string Percorso { get; set; }
	}
}
