#!/usr/bin/env bash
# Sets up as start.sh does, builds the tests and runs them under Mono.
. "$(dirname "$0")/setup.sh" || exit 1
export LANG=C.UTF-8
dotnet build "$here/tests" -nologo -v q >&2 || exit 1
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	"$here/tests/bin/Debug/net48/Tests.dll" -parallel none
