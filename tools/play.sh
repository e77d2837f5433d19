#!/usr/bin/env bash
# Builds and starts the game with the stand-in for the Xbox 360 controller (stubs/PadLauncher), fed from
# the keyboard (key table in README.md). The game reads Content/ relative to its working directory, so it
# runs in the launcher's output folder. With no display, run it under Xvfb:
#   xvfb-run -a -s "-screen 0 1280x720x24" bash tools/play.sh
set -euo pipefail
cd "$(dirname "$0")/.."
. tools/env.sh
dotnet build stubs/PadLauncher/PadLauncher.csproj
cd stubs/PadLauncher/bin/Debug/net10.0
exec dotnet PadLauncher.dll "$@"
