#!/usr/bin/env bash
# Builds every project and runs the tests (net48 under Mono, WinForms under Xvfb, PostgreSQL for the DI stand-in).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
tools/pg-start.sh
xvfb-run -a dotnet test CylaLia.ProcessForce.sln -nologo "$@"
