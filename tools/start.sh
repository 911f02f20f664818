#!/usr/bin/env bash
# Starts the add-on on the stand-ins: builds it, makes the database (PostgreSQL, the DI stand-in's
# schema on connect), then runs the add-on exe under Mono (WinForms under Xvfb) attached to the
# stand-in client, which reads user actions from standard input (see the README), e.g.
#   printf 'forms\nmenu DORBEFEN_MENU\nquit\n' | tools/start.sh
# Arguments go to the exe (the first one is the client's connection string).
# Before the user's actions it opens the client's User-Defined Fields - Management screen and presses
# its OK button, where the add-on checks the database version and installs what is missing (001).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build 004_CylaLiaProcessForceUI/004_CylaLiaProcessForceUI.csproj -nologo -v:q -clp:NoSummary >&2
tools/pg-start.sh >&2
cd 004_CylaLiaProcessForceUI/bin/Debug/net48
MONO_IOMAP=all exec xvfb-run -a mono CylaLia.ProcessForce.UI.exe "$@" < <(printf 'menu UDF_MANAGEMENT\npress 31 1\n'; cat)
