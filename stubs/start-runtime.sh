#!/usr/bin/env bash
# Starts the stand-in runtime (not the real one) under a copy of the Mono binary named
# PribedexAgent3, so the SDK finds the agent process by name and PribedexRuntime3.exe beside it.
set -e
cd "$(dirname "$0")"
[ -f bin/PribedexRuntime3.exe ] || dotnet build PribedexRuntime3.csproj -v q -nologo >/dev/null
[ -f bin/runtime.pid ] && kill -0 "$(cat bin/runtime.pid)" 2>/dev/null && exit 0
cp "$(readlink -f "$(command -v mono)")" bin/PribedexAgent3
bin/PribedexAgent3 bin/PribedexRuntime3.exe > bin/runtime.log 2>&1 &
echo $! > bin/runtime.pid
for i in $(seq 50); do
  curl -s "http://127.0.0.1:${PRIBEDEX_STUB_PORT:-50780}/runtime/ping" >/dev/null && exit 0
  sleep 0.2
done
echo "stand-in runtime did not start" >&2; exit 1
