#!/usr/bin/env bash
# Installs the Debian packages that the build, the stand-in database and the windows need.
set -euo pipefail
need=()
for p in mono-complete libgdiplus xvfb xauth mariadb-server; do dpkg -s "$p" >/dev/null 2>&1 || need+=("$p"); done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
