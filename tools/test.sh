#!/usr/bin/env bash
# Builds everything (content included) and runs the tests under a virtual X display.
set -euo pipefail
cd "$(dirname "$0")/.."
. tools/env.sh
dotnet build Ramen.slnx
xvfb-run -a -s "-screen 0 1280x720x24" dotnet test tests/Ramen.Tests.csproj --no-build "$@"
