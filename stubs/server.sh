# Stand-in for the packages' web server: sourced by start.sh and test.sh from the project's folder. Makes a
# self-signed certificate for localhost when there is none, has Mono trust it, starts stubs/PackageServer on
# https://localhost:8443 in the background, waits until it answers and stops it when the calling script ends.
# cert-sync keeps one file per subject, so each certificate gets a subject of its own.
[ -f stubs/localhost.crt ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/OU=stubs $(date +%s%N)" \
	-addext subjectAltName=DNS:localhost -keyout stubs/localhost.key -out stubs/localhost.crt 2>/dev/null
cert-sync --user --quiet stubs/localhost.crt
dotnet build stubs/PackageServer -nologo -v q "-clp:ErrorsOnly;NoSummary" -o stubs/PackageServer/bin/server
dotnet stubs/PackageServer/bin/server/PackageServer.dll stubs/pacchetti stubs/localhost.crt stubs/localhost.key &
server=$!
trap 'kill $server' EXIT
until curl -sk -o /dev/null https://localhost:8443/; do
	kill -0 $server || exit 1
	sleep 0.2
done
