#!/usr/bin/env bash
# Stops what scripts/start.sh started, and waits until it is gone.
cd "$(dirname "$0")/.."
run="$(pwd)/.run"
for name in nginx fastcgi sqlserver mariadb; do
  [ -f "$run/$name.pid" ] || continue
  pid=$(cat "$run/$name.pid")
  kill -- -"$pid" 2>/dev/null || kill "$pid" 2>/dev/null
  for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
  rm -f "$run/$name.pid"
done
exit 0
