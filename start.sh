#!/usr/bin/env bash
# Starts SmartBuy in the host example (stubs/SageHost) against the stand-in database: installs
# what is missing, starts the database if it is not running, builds, and runs the host's start of
# the plug-in under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
./stubs/install-packages.sh
./stubs/db/start.sh
dotnet build stubs/SageHost -nologo -v q >/dev/null
xvfb-run -a mono stubs/SageHost/bin/Debug/net48/SageHost.exe
