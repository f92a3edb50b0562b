#!/usr/bin/env bash
# Installs what the tests need (Debian's mono-complete and xvfb; the NuGet packages come with the build),
# builds the library, its tests and the example for net48, and runs the tests with xunit's net48 console runner under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth >/dev/null
fi
dotnet build tests/LanraBex.GG.PlayerControl.Tests -nologo -v q
dotnet build example -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
cd tests/LanraBex.GG.PlayerControl.Tests/bin/Debug/net48
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" LanraBex.GG.PlayerControl.Tests.dll -noshadow
