#!/usr/bin/env bash
# Shared by test.sh, start.sh and stop.sh: packages, build, the private MariaDB.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RUN="${SELNOTEC_RUN_DIR:-$ROOT/run}"
DB_PORT="${SELNOTEC_DB_PORT:-3307}"
WEB_PORT="${SELNOTEC_WEB_PORT:-8080}"
DB_NAME="SELNOTEC"
DB_USER="selnotec"
DB_PASSWORD="selnotec"
export MONO_IOMAP=all
mkdir -p "$RUN"

install_packages() {
	local missing=()
	command -v mono >/dev/null || missing+=(mono-complete)
	command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
	command -v nginx >/dev/null || missing+=(nginx-light)
	command -v mariadbd >/dev/null || missing+=(mariadb-server)
	if [ ${#missing[@]} -gt 0 ]; then
		echo "installing ${missing[*]}"
		apt-get update -qq
		DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
	fi
}

build() {
	dotnet build "$ROOT/Selnotec.sln" -nologo -v:q -clp:NoSummary -c Debug
}

db_client() {
	mariadb --socket="$RUN/mysql.sock" -uroot "$@"
}

start_db() {
	if [ -S "$RUN/mysql.sock" ] && db_client -e 'select 1' >/dev/null 2>&1; then
		return
	fi
	if [ ! -d "$RUN/mysql/mysql" ]; then
		mariadb-install-db --user=root --datadir="$RUN/mysql" --auth-root-authentication-method=socket >"$RUN/mysql-install.log" 2>&1
	fi
	mariadbd --user=root --datadir="$RUN/mysql" --socket="$RUN/mysql.sock" --pid-file="$RUN/mysql.pid" \
		--bind-address=127.0.0.1 --port="$DB_PORT" --lower-case-table-names=1 \
		--character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
		--log-error="$RUN/mysql.log" --skip-log-bin >/dev/null 2>&1 &
	for _ in $(seq 1 60); do
		db_client -e 'select 1' >/dev/null 2>&1 && break
		sleep 1
	done
	db_client -e 'select 1' >/dev/null
}

load_db() {
	db_client -e "DROP DATABASE IF EXISTS $DB_NAME; CREATE DATABASE $DB_NAME;
		CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
		CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
		GRANT ALL ON $DB_NAME.* TO '$DB_USER'@'127.0.0.1'; GRANT ALL ON $DB_NAME.* TO '$DB_USER'@'localhost';"
	for f in "$ROOT/db/schema.sql" "$ROOT/db/seed.sql"; do
		if [ -f "$f" ]; then
			db_client "$DB_NAME" < "$f"
		fi
	done
}

stop_db() {
	if [ -f "$RUN/mysql.pid" ]; then
		kill "$(cat "$RUN/mysql.pid")" 2>/dev/null || true
		for _ in $(seq 1 30); do [ -f "$RUN/mysql.pid" ] || break; sleep 1; done
	fi
}

# Points the connection strings of the built configuration files at the private database.
connection_string() {
	echo "Data Source=127.0.0.1,$DB_PORT;Initial Catalog=$DB_NAME;User ID=$DB_USER;Password=$DB_PASSWORD"
}
