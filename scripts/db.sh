#!/bin/sh
# The shop's database: PostgreSQL standing in for SQL Server (see stubs/SqlServerOnPostgres).
#   ./scripts/db.sh start   start the server (initdb on first use), create and load the database if missing
#   ./scripts/db.sh stop    stop the server
#   ./scripts/db.sh reset   drop and recreate the database, loading compat, schema and seed again
# Data, socket and log live under run/ (settings in scripts/settings.sh).
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
. scripts/settings.sh

pg_bin() {
    ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1
}

install_postgres() {
    if [ -z "$(pg_bin)" ]; then
        apt-get update -q
        DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
    fi
    BIN="$(pg_bin)"
}

# PostgreSQL refuses to run as root: run its tools as the postgres user then.
as_pg() {
    if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else "$@"; fi
}

psql_db() {
    db="$1"; shift
    PGOPTIONS="-c client_min_messages=warning" "$BIN/psql" -X -q -v ON_ERROR_STOP=1 -h "$DB_HOST" -p "$DB_PORT" -U postgres -d "$db" "$@"
}

is_running() {
    [ -f "$PGDATA/PG_VERSION" ] && as_pg "$BIN/pg_ctl" -D "$PGDATA" status >/dev/null 2>&1
}

start_server() {
    mkdir -p "$PGROOT" "$SOCKDIR"
    if [ "$(id -u)" = 0 ]; then chmod o+x "$(dirname "$PGROOT")"; chmod 755 "$PGROOT"; chown postgres "$PGROOT" "$SOCKDIR"; fi
    if is_running; then
        return
    fi
    if [ ! -f "$PGDATA/PG_VERSION" ]; then
        as_pg "$BIN/initdb" -D "$PGDATA" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
    fi
    as_pg "$BIN/pg_ctl" -D "$PGDATA" -l "$LOGFILE" -w -o "-c listen_addresses=$DB_HOST -p $DB_PORT -c unix_socket_directories=$SOCKDIR -c fsync=off -c full_page_writes=off -c synchronous_commit=off" start >/dev/null
}

load_database() {
    psql_db postgres -c "CREATE DATABASE \"$DB_NAME\" ENCODING 'UTF8' TEMPLATE template0"
    psql_db "$DB_NAME" -c "CREATE SCHEMA dbo" -c "ALTER DATABASE \"$DB_NAME\" SET search_path = dbo, public"
    for f in stubs/SqlServerOnPostgres/compat.sql \
             Telnoren.Commerce.Repositories/Schema/schema.sql \
             stubs/Telnoren.Framework/connect.sql \
             Telnoren.Commerce.Payments.PayPal/Schema/schema.sql \
             Telnoren.Commerce.Promotions.Cashback/Schema/schema.sql \
             Telnoren.Commerce.Promotions.DiscountByCategory/Schema/schema.sql \
             Telnoren.Commerce.Promotions.DiscountByProduct/Schema/schema.sql \
             Telnoren.Commerce.Repositories/Schema/seed.sql; do
        if [ -f "$f" ] && ! psql_db "$DB_NAME" -f "$f"; then
            # Leave no half-loaded database behind: the next start loads it again.
            psql_db postgres -c "DROP DATABASE \"$DB_NAME\" WITH (FORCE)"
            echo "db.sh: loading $f failed" >&2
            exit 1
        fi
    done
}

database_exists() {
    [ "$(psql_db postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$DB_NAME'")" = 1 ]
}

case "$1" in
    start|reset) install_postgres ;;
    stop) BIN="$(pg_bin)" ;;
esac

PGROOT="$ROOT/run/postgres"
if [ "$(id -u)" = 0 ] && ! runuser -u postgres -- test -x "$ROOT" 2>/dev/null; then
    # The postgres user cannot reach this checkout (e.g. under /root): keep the cluster in /tmp.
    PGROOT="/tmp/postgres-$(echo "$ROOT" | md5sum | cut -c1-8)"
fi
PGDATA="$PGROOT/data"
SOCKDIR="$PGROOT/socket"
LOGFILE="$PGROOT/postgres.log"

case "$1" in
    start)
        start_server
        database_exists || load_database
        echo "PostgreSQL on $DB_HOST:$DB_PORT, database $DB_NAME"
        ;;
    stop)
        if [ -n "$BIN" ] && is_running; then
            as_pg "$BIN/pg_ctl" -D "$PGDATA" -m fast -w stop >/dev/null
        fi
        ;;
    reset)
        start_server
        psql_db postgres -c "DROP DATABASE IF EXISTS \"$DB_NAME\" WITH (FORCE)"
        load_database
        echo "PostgreSQL on $DB_HOST:$DB_PORT, database $DB_NAME (reset)"
        ;;
    *)
        echo "usage: $0 start | stop | reset" >&2
        exit 2
        ;;
esac
