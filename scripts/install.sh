#!/usr/bin/env bash
# Installs what the build, the tests and the site need from Debian's packages (run as root).
set -euo pipefail
pkgs="mono-complete mono-fastcgi-server4 nginx-light mariadb-server curl"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update
  apt-get install -y --no-install-recommends $missing
fi
