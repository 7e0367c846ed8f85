#!/bin/sh
# Starts the relay server stand-in in the background and the program in the foreground, on the
# port RELAY_PORT gives (1300 by default). Type commands to the program, one a line (README.md).
set -e
cd "$(dirname "$0")"
port="${RELAY_PORT:-1300}"
dotnet build Workspace.slnx -nologo -v quiet
dotnet run --no-build --project stubs/RelayServer -- "$port" &
server=$!
trap 'kill $server' EXIT
dotnet run --no-build --project example -- --port "$port"
