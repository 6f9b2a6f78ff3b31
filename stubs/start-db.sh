#!/bin/sh
# Stand-in of the Welririx platform: starts MariaDB on 127.0.0.1:3307 with its own data folder build/db
# (when not already running), makes the user welririx/welririx and loads stubs/schema.sql afresh.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
DATA="$ROOT/build/db"
SOCK="$DATA/mysqld.sock"
PORT="${WELRIRIX_DB_PORT:-3307}"
mkdir -p "$DATA"
if ! mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; then
	if [ ! -d "$DATA/mysql" ]; then
		mariadb-install-db --user=root --datadir="$DATA" --auth-root-authentication-method=socket >"$DATA/install.log" 2>&1
	fi
	nohup mariadbd --user=root --datadir="$DATA" --socket="$SOCK" --port="$PORT" --bind-address=127.0.0.1 \
		--pid-file="$DATA/mysqld.pid" --log-error="$DATA/error.log" --skip-name-resolve >/dev/null 2>&1 &
	i=0
	until mariadb-admin --socket="$SOCK" -uroot ping >/dev/null 2>&1; do
		i=$((i + 1))
		if [ $i -gt 60 ]; then echo "MariaDB did not start; see $DATA/error.log" >&2; exit 1; fi
		sleep 1
	done
fi
mariadb --socket="$SOCK" -uroot -e "CREATE USER IF NOT EXISTS 'welririx'@'%' IDENTIFIED BY 'welririx'; CREATE USER IF NOT EXISTS 'welririx'@'127.0.0.1' IDENTIFIED BY 'welririx'; GRANT ALL PRIVILEGES ON *.* TO 'welririx'@'%'; GRANT ALL PRIVILEGES ON *.* TO 'welririx'@'127.0.0.1'; FLUSH PRIVILEGES;"
mariadb --socket="$SOCK" -uroot < "$ROOT/stubs/schema.sql"
echo "MariaDB ready on 127.0.0.1:$PORT"
