#!/bin/sh
# Starts the relay server stand-in in the background and the program in the foreground, on the
# port RELAY_PORT gives (1300 by default). Type commands to the program, one a line (README.md).
# "./start.sh legacy" starts the legacy server stand-in on LEGACY_PORT (3333 by default) and the
# legacy program instead.
set -e
cd "$(dirname "$0")"
dotnet build Workspace.slnx -nologo -v quiet
if [ "$1" = legacy ]; then
    port="${LEGACY_PORT:-3333}"
    dotnet run --no-build --project stubs/LegacyServer -- "$port" &
    server=$!
    trap 'kill $server' EXIT
    dotnet run --no-build --project example -- legacy
else
    port="${RELAY_PORT:-1300}"
    dotnet run --no-build --project stubs/RelayServer -- "$port" &
    server=$!
    trap 'kill $server' EXIT
    dotnet run --no-build --project example -- --port "$port"
fi
