#!/usr/bin/env bash
# Builds the tool and its tests and runs every test under Mono, against a throwaway MariaDB on
# 127.0.0.1 that lives in a temp folder and is stopped at the end.
set -euo pipefail
cd "$(dirname "$0")/.."

db=$(mktemp -d)
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mariadb-install-db --user=root --datadir="$db/data" > "$db/install.log" 2>&1
mariadbd --user=root --datadir="$db/data" --bind-address=127.0.0.1 --port="$port" \
    --socket="$db/mysql.sock" --pid-file="$db/mysql.pid" --skip-log-bin --log-error="$db/error.log" &
server=$!
trap 'kill "$server"; wait "$server" || true; rm -rf "$db"' EXIT

for _ in $(seq 60); do
    mariadb-admin --socket="$db/mysql.sock" -uroot ping > /dev/null 2>&1 && break
    sleep 1
done
mariadb --socket="$db/mysql.sock" -uroot -e "CREATE DATABASE tooltest; CREATE USER 'tooltest'@'127.0.0.1' IDENTIFIED BY 'tooltest'; GRANT ALL ON tooltest.* TO 'tooltest'@'127.0.0.1';"
mariadb --socket="$db/mysql.sock" -uroot tooltest < stubs/schema.sql

export SERVERSETTINGSTOOL_MYSQL="Server=127.0.0.1;Port=$port;Database=tooltest;User ID=tooltest;Password=tooltest"
export MONO_IOMAP=all
dotnet test tests/ServerSettingsTool.Tests.csproj
