#!/usr/bin/env bash
# Builds everything and runs the xunit tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Backend.Tests/Backend.Tests.csproj -c Release -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
MONO_IOMAP=all mono "$runner" tests/Backend.Tests/bin/Release/net48/Backend.Tests.dll -noshadow -parallel none
