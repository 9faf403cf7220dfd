#!/bin/bash
# Builds MidaLia and its tests, then runs the tests under Mono and Xvfb (README).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/MidaLia.Tests.csproj -nologo -v q
# the runner beside the tests, which run in its domain (-noappdomain): Mono may crash as it unloads a test domain
cp -n "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Debug/net48/
LOG="$(mktemp)"
set +e
xvfb-run -a env LANG=he_IL.UTF-8 MONO_IOMAP=all mono tests/bin/Debug/net48/xunit.console.exe tests/bin/Debug/net48/MidaLia.Tests.dll -noshadow -noappdomain "$@" | tee "$LOG"
RC=${PIPESTATUS[0]}
set -e
# the plain closing line: N passed, N failed
grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$LOG" | tail -1 \
    | awk -F'[:,] *' '{ printf "tests: %d passed, %d failed, %d skipped\n", $2-$4-$6-$8, $4+$6, $8 }'
exit $RC
