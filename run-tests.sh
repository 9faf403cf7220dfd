#!/bin/bash
# Builds MidaLia and its tests, then runs the tests under Mono and Xvfb (README).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/MidaLia.Tests.csproj -nologo -v q
RUNNER="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -1)"
xvfb-run -a env MONO_IOMAP=all mono "$RUNNER" tests/bin/Debug/net48/MidaLia.Tests.dll -noshadow "$@"
