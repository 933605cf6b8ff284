#!/usr/bin/env bash
# Installs what is missing (Debian packages, NuGet restore), starts the stand-in database, builds
# everything and runs the tests under Xvfb; ends with one line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
./stubs/install-packages.sh
./stubs/db/start.sh --fresh
dotnet build SmartBuy.slnx -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log="$(mktemp)"
set +e
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/SmartBuy.Tests/bin/Debug/net48/SmartBuy.Tests.dll -noshadow 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
read -r total errors failed skipped < <(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' | xargs)
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
exit "$rc"
