#!/usr/bin/env bash
# Builds both parts, the stand-ins, the example and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Dorneria.slnx
export MONO_IOMAP=all PATH="$PWD/stubs:$PATH"
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Dorneria.Desktop.Tests/bin/Debug/net48/Dorneria.Desktop.Tests.dll -noshadow -parallel none
