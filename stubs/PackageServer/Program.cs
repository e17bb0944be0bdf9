// Stand-in for the packages' web server: https on localhost:8443, where GET /<name> answers with a zip of the
// package folder <name>, made on the request, and 404 when there is no such folder. The query string is not used.
// Arguments: the folder that holds the packages, the certificate and its key (PEM).
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;

var pacchetti = Path.GetFullPath (args [0]);
var certificato = X509Certificate2.CreateFromPemFile (args [1], args [2]);
var builder = WebApplication.CreateBuilder ();
builder.Logging.ClearProviders ();
builder.WebHost.ConfigureKestrel (kestrel => kestrel.ListenLocalhost (8443, ascolto => ascolto.UseHttps (certificato)));
var app = builder.Build ();
app.MapGet ("/{nome}", (string nome) => {
	var cartella = Path.Combine (pacchetti, nome);
	if (!Directory.Exists (cartella))
		return Results.NotFound ();
	var zip = new MemoryStream ();
	ZipFile.CreateFromDirectory (cartella, zip);
	return Results.Bytes (zip.ToArray (), "application/zip");
});
app.Run ();
