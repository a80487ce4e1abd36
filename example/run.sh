#!/usr/bin/env bash
# Starts the built example from a copy of the mono executable named like the program, so that it
# is listed to other processes as Example, as on Windows, and EnsureSingleInstance sees a second copy.
set -e
bin="$(cd "$(dirname "$0")" && pwd)/bin/Debug/net48"
[ -x "$bin/Example" ] || cp "$(readlink -f "$(command -v mono)")" "$bin/Example"
exec "$bin/Example" "$bin/Example.exe" "$@"
