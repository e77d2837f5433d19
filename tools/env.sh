# Sourced by test.sh and play.sh: what the build and the game need on this machine.
# MonoGame's content builder converts .wav through ffmpeg under the names mgcb-ffmpeg/mgcb-ffprobe.
mkdir -p /tmp/ramen-tools
ln -sf "$(command -v ffmpeg)" /tmp/ramen-tools/mgcb-ffmpeg
ln -sf "$(command -v ffprobe)" /tmp/ramen-tools/mgcb-ffprobe
export PATH="/tmp/ramen-tools:$PATH"
# No sound card here: OpenAL's null device lets sounds load and play silently.
export ALSOFT_DRIVERS=null
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
