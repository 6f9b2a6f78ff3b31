#!/usr/bin/env bash
# Builds everything, starts MariaDB (stubs/start-db.sh) and runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/start-db.sh
dotnet build tests/Welririx.Tests.csproj -v q -nologo
runner="$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)"
set +e
mono "$runner" tests/bin/Welririx.Tests.dll -parallel none -noshadow -appdomains denied | tee build/tests.log
status=${PIPESTATUS[0]}
set -e
# The totals as a plain closing line.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' build/tests.log | tail -1 |
	awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
exit $status
