#!/usr/bin/env bash
# Stops the stand-in runtime started by start-runtime.sh.
cd "$(dirname "$0")"
[ -f bin/runtime.pid ] && kill "$(cat bin/runtime.pid)" 2>/dev/null
rm -f bin/runtime.pid
exit 0
