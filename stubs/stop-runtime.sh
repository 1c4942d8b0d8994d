#!/usr/bin/env bash
# Stops the stand-in runtime started by start-runtime.sh, and waits until its process is gone.
cd "$(dirname "$0")"
if [ -f bin/runtime.pid ]; then
  pid=$(cat bin/runtime.pid)
  kill "$pid" 2>/dev/null
  for i in $(seq 25); do [ -e "/proc/$pid" ] || break; sleep 0.2; done
fi
rm -f bin/runtime.pid
exit 0
