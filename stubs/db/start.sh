#!/usr/bin/env bash
# Starts the stand-in for the host's company database: MariaDB on 127.0.0.1 (sql_mode=MSSQL),
# data under ${SMARTBUY_DB_DIR:-/tmp/smartbuy-db}, and loads the host tables from stubs/db/host.sql.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${SMARTBUY_DB_DIR:-/tmp/smartbuy-db}"
port="${SMARTBUY_DB_PORT:-3306}"
if ! mariadb-admin --protocol=tcp -h127.0.0.1 -P"$port" -uroot ping >/dev/null 2>&1; then
  rm -rf "$dir"; mkdir -p "$dir"
  mariadb-install-db --user=root --datadir="$dir/data" --auth-root-authentication-method=normal >/dev/null
  (mariadbd --user=root --datadir="$dir/data" --socket="$dir/sock" --pid-file="$dir/pid" \
     --bind-address=127.0.0.1 --port="$port" --sql-mode=MSSQL --lower-case-table-names=1 \
     --log-error="$dir/err.log" >/dev/null 2>&1 &)
  for _ in $(seq 60); do mariadb-admin --protocol=tcp -h127.0.0.1 -P"$port" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
# The company database is kept between starts; --fresh (the tests) lays it anew from host.sql.
if [ "${1:-}" = "--fresh" ] || ! mariadb --protocol=tcp -h127.0.0.1 -P"$port" -uroot -e "USE smartbuy" 2>/dev/null; then
  mariadb --protocol=tcp -h127.0.0.1 -P"$port" -uroot -e "DROP DATABASE IF EXISTS smartbuy; CREATE DATABASE smartbuy;
    DROP USER IF EXISTS ''@'localhost'; CREATE USER IF NOT EXISTS 'smartbuy'@'%' IDENTIFIED BY 'smartbuy'; GRANT ALL ON smartbuy.* TO 'smartbuy'@'%';"
  mariadb --protocol=tcp -h127.0.0.1 -P"$port" -uroot smartbuy < "$here/host.sql"
fi
echo "stand-in database ready on 127.0.0.1:$port"
