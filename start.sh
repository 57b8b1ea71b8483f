#!/usr/bin/env bash
# Starts the program with the arguments given, e.g. ./start.sh -s="Rechnung" alice@epost.de brief.txt
. "$(dirname "$0")/setup.sh" || exit 1
exec mono "$here/src/bin/Debug/net48/Verschluesselung.exe" "$@"
