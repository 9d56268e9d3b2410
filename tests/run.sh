#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs every test under Mono and Xvfb
# inside the project's network namespace (stubs/netns.sh; needs root), with the Windows DLL
# stand-ins (stubs/env.sh). Settings and logs go to a throw-away home folder.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
dotnet build stubs/device -c Release -nologo -v q -clp:ErrorsOnly
dotnet build stubs/firmware-server -c Release -nologo -v q -clp:ErrorsOnly
dotnet build tests/PelroLia.Tests -c Release -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
source stubs/env.sh
home=$(mktemp -d)
trap 'rm -rf "$home" "$run"' EXIT
HOME="$home" XDG_CONFIG_HOME="$home/.config" DOTNET_CLI_HOME="$home" bash stubs/netns.sh xvfb-run -a \
  mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/PelroLia.Tests/bin/Release/net48/PelroLia.Tests.dll "$@"
