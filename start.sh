#!/bin/bash
# Avvia DordaVo nel terminale, con il server dei pacchetti in ascolto su localhost.
set -e
cd "$(dirname "$0")"
. stubs/server.sh
dotnet build src -nologo -v q "-clp:ErrorsOnly;NoSummary"
mono src/bin/Debug/net48/DordaVo.exe
