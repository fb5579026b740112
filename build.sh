#!/usr/bin/env bash
# Installs the Debian packages that are missing (as root) and builds every project.
# Used by test.sh and start.sh; the packages to install are its arguments.
set -euo pipefail
cd "$(dirname "$0")"
missing=()
for package in "$@"; do
    dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi
for project in 001_Setup/Setup.csproj 002_ISVLookup/ISVLookup.csproj stubs/CrmServer/CrmServer.csproj; do
    dotnet build -nologo -v q "$project"
done
