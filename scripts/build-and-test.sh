#!/usr/bin/env bash
# Installs what is missing (Mono), builds every project and runs the tests against a private database
# (scripts/database.sh: a PostgreSQL cluster and the SQL Server stand-in).
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mono >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

dotnet build Evtenia.slnx -c Release

log=$(mktemp)
# Mono keeps the registry in files: the tests' HKLM lives in a scratch folder.
export MONO_REGISTRY_PATH=$(mktemp -d)
trap 'rm -rf "$log" "$MONO_REGISTRY_PATH"' EXIT
status=0
scripts/database.sh run dotnet test tests/Evtenia.Tests.csproj -c Release --no-build | tee "$log" || status=$?
# The test runner's summary as a plain closing line.
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+), Skipped: +([0-9]+).*/\2 passed, \1 failed, \3 skipped/p' "$log"
exit "$status"
