#!/usr/bin/env bash
# Builds everything (content included) and runs the tests under a virtual X display.
set -euo pipefail
cd "$(dirname "$0")/.."
. tools/env.sh
dotnet build Ramen.slnx
log=$(mktemp)
status=0
xvfb-run -a -s "-screen 0 1280x720x24" dotnet test tests/Ramen.Tests.csproj --no-build "$@" 2>&1 | tee "$log" || status=$?
# The closing line in the plain form: "N passed, N failed".
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\), Skipped: *\([0-9]*\).*/tests: \2 passed, \1 failed, \3 skipped/p' "$log" | tail -1
rm -f "$log"
exit "$status"
