#!/usr/bin/env bash
# Builds the tool and its tests and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."

export MONO_IOMAP=all
dotnet test tests/ServerSettingsTool.Tests.csproj
