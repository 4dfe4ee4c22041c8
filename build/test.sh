#!/usr/bin/env bash
# Builds everything in TalbeVia.slnx and runs the xunit tests under mono.
set -eo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build TalbeVia.slnx -nologo -v q -clp:ErrorsOnly
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  "${TALBEVIA_OUT:-tests/TalbeVia.Tests}/bin/${TALBEVIA_OUT:+TalbeVia.Tests/}Debug/net48/TalbeVia.Tests.dll" -noappdomain -noshadow "$@"
