#!/usr/bin/env bash
# Builds everything and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh mono-devel mono-fastcgi-server4 nginx-light
dotnet test tests/ISVLookup.Tests
