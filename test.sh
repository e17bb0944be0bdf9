#!/bin/bash
# Compila tutto e lancia i test, con il server dei pacchetti in ascolto su localhost.
set -e
cd "$(dirname "$0")"
. stubs/server.sh
dotnet test tests/DordaVo.Tests -nologo
