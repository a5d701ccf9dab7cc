#!/usr/bin/env bash
# Starts the store replacement (stubs/MarketServer) on 127.0.0.1:$PORT (default 8088) and the app on
# the phone (stubs/Phone) beside it, reaching the server through http_proxy. The phone's commands
# come from stdin; the server's request log goes to $SERVER_LOG. The server stops at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8088}
log=${SERVER_LOG:-/tmp/market-server.log}
dotnet build AppMarket.sln -nologo -v q -clp:ErrorsOnly >&2
dotnet run --no-build --project stubs/MarketServer -- --port "$port" > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet run --no-build --project stubs/Phone
