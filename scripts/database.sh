#!/usr/bin/env bash
# The database for tests and runs: a private PostgreSQL 15 cluster (run as the postgres OS user, in a scratch folder,
# on a free local port) loaded with Database/*.sql, and in front of it the SQL Server stand-in (stubs/SqlServer), a
# TDS listener that the program's SqlClient connects to.
#
#   scripts/database.sh start          start both; prints "export VAR=value" lines (eval "$(scripts/database.sh start)")
#   scripts/database.sh stop           stop both and remove the scratch cluster (does nothing when nothing runs)
#   scripts/database.sh run CMD ARGS   start a private pair, run CMD with the variables below set, stop both after,
#                                      exit with CMD's exit code
#
# Variables set for CMD (and printed by start): SQLSERVER_PORT, EVTENIA_CONNECTION_STRING, PGHOST, PGPORT,
# PGDATABASE, PGUSER, PGPASSWORD. Settings read: SQLSERVER_PORT (default 14330; when not set and 14330 is taken, a
# free port is used), SQLSERVER_STANDIN_TRACE=1 (stand-in logs one line per request), SQLSERVER_STANDIN_LOG (file for
# the stand-in's output; default inside the scratch folder), TMPDIR, EVTENIA_DATABASE_STATE (state folder of start/stop).
# Installs nothing: needs PostgreSQL 15 (/usr/lib/postgresql/15/bin), psql and dotnet.
set -euo pipefail

ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
PGBIN="${PGBIN:-/usr/lib/postgresql/15/bin}"
STANDIN_PROJECT="$ROOT/stubs/SqlServer/SqlServer.csproj"
STANDIN_OUT="$ROOT/stubs/SqlServer/bin/standin"
STANDIN_DLL="$STANDIN_OUT/SqlServer.dll"
DB_NAME=evtenia
DB_USER=evtenia
DB_PASSWORD=evtenia
DEFAULT_SQLSERVER_PORT=14330

say() { echo "database.sh: $*" >&2; }
die() { say "$*"; exit 1; }

scratch_base() {
    local base="${TMPDIR:-/tmp}"
    if [ "$(id -u)" = 0 ] && ! runuser -u postgres -- test -x "$base" 2>/dev/null; then
        base=/tmp
    fi
    printf '%s' "$base"
}

default_state() {
    if [ -n "${EVTENIA_DATABASE_STATE:-}" ]; then
        printf '%s' "$EVTENIA_DATABASE_STATE"
    else
        printf '%s/evtenia-database-%s' "$(scratch_base)" "$(printf '%s' "$ROOT" | md5sum | cut -c1-8)"
    fi
}

# Runs a command as the postgres OS user (as ourselves when not root).
as_pg() {
    if [ "$(id -u)" = 0 ]; then
        runuser -u postgres -- "$@"
    else
        "$@"
    fi
}

port_in_use() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

free_port() {
    local port tries=0
    while [ $tries -lt 200 ]; do
        port=$(( 20000 + (RANDOM * 32768 + RANDOM) % 40000 ))
        if ! port_in_use "$port"; then
            printf '%s' "$port"
            return 0
        fi
        tries=$((tries + 1))
    done
    die "no free local port found"
}

check_tools() {
    local tool
    for tool in initdb pg_ctl postgres; do
        [ -x "$PGBIN/$tool" ] || die "PostgreSQL 15 is missing: $PGBIN/$tool not found (Debian package postgresql-15)"
    done
    command -v psql >/dev/null || die "psql is not on PATH"
    command -v dotnet >/dev/null || die "dotnet is not on PATH"
    if [ "$(id -u)" = 0 ]; then
        id postgres >/dev/null 2>&1 || die "the postgres OS user does not exist"
    fi
}

# Builds the stand-in when it is missing or older than its sources.
build_standin() {
    mkdir -p "$STANDIN_OUT"
    (
        flock 9
        if [ ! -f "$STANDIN_DLL" ] || [ -n "$(find "$ROOT/stubs/SqlServer" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$STANDIN_DLL" -print -quit)" ] \
            || { [ -f "$ROOT/Directory.Build.props" ] && [ "$ROOT/Directory.Build.props" -nt "$STANDIN_DLL" ]; }; then
            say "building the SQL Server stand-in"
            # No build servers left behind: they would hold on to the caller's output pipes.
            DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1 MSBUILDDISABLENODEREUSE=1 DOTNET_CLI_USE_MSBUILD_SERVER=0 \
                dotnet build "$STANDIN_PROJECT" -c Release -nologo -v quiet -nodeReuse:false \
                -p:UseSharedCompilation=false -o "$STANDIN_OUT" >&2 || die "building $STANDIN_PROJECT failed"
            touch "$STANDIN_DLL"
        fi
    ) 9>"$STANDIN_OUT/.build.lock"
}

# start_state STATE_DIR: starts PostgreSQL and the stand-in, writes STATE_DIR/env.
start_state() {
    local state="$1"
    check_tools
    build_standin

    local sqlserver_port="${SQLSERVER_PORT:-$DEFAULT_SQLSERVER_PORT}"
    if port_in_use "$sqlserver_port"; then
        if [ -n "${SQLSERVER_PORT:-}" ]; then
            die "port $sqlserver_port (SQLSERVER_PORT) is already in use"
        fi
        sqlserver_port="$(free_port)"
        say "port $DEFAULT_SQLSERVER_PORT is in use; the stand-in takes port $sqlserver_port"
    fi

    mkdir -p "$state"
    chmod 755 "$state"
    local pgdata="$state/pgdata" sockdir="$state/socket" pglog="$state/postgres.log"
    if [ "$(id -u)" = 0 ]; then
        install -d -o postgres -g postgres -m 700 "$pgdata"
        install -d -o postgres -g postgres -m 755 "$sockdir"
        install -o postgres -g postgres -m 644 /dev/null "$pglog"
    else
        install -d -m 700 "$pgdata"
        install -d -m 755 "$sockdir"
        : >"$pglog"
    fi

    local locale_opt=(--no-locale)
    if locale -a 2>/dev/null | grep -qix 'c\.utf-\?8'; then
        locale_opt=(--locale=C.UTF-8)
    fi
    say "creating a PostgreSQL cluster in $pgdata"
    as_pg "$PGBIN/initdb" -D "$pgdata" -U postgres -E UTF8 "${locale_opt[@]}" \
        --auth-local=trust --auth-host=scram-sha-256 >"$state/initdb.log" 2>&1 \
        || { cat "$state/initdb.log" >&2; die "initdb failed"; }

    local pgport tries=0
    while :; do
        pgport="$(free_port)"
        as_pg tee -a "$pgdata/postgresql.conf" >/dev/null <<EOF
# private cluster of scripts/database.sh
listen_addresses = '127.0.0.1'
port = $pgport
unix_socket_directories = '$sockdir'
fsync = off
synchronous_commit = off
full_page_writes = off
max_connections = 200
EOF
        if as_pg "$PGBIN/pg_ctl" -D "$pgdata" -l "$pglog" -w -t 60 start >/dev/null 2>&1; then
            break
        fi
        tries=$((tries + 1))
        [ $tries -lt 5 ] || { tail -n 20 "$pglog" >&2; die "PostgreSQL did not start"; }
    done
    echo "$pgport" >"$state/pgport"

    # Role and database (the password goes in as a psql variable).
    psql -X -q -v ON_ERROR_STOP=1 -h "$sockdir" -p "$pgport" -U postgres -d postgres \
        -v role="$DB_USER" -v password="$DB_PASSWORD" -v db="$DB_NAME" >/dev/null <<'SQL'
CREATE ROLE :"role" LOGIN PASSWORD :'password';
CREATE DATABASE :"db" OWNER :"role";
SQL

    # The schema: Database/*.sql in name order, as the login role.
    local f files=()
    if [ -d "$ROOT/Database" ]; then
        while IFS= read -r f; do files+=("$f"); done < <(LC_ALL=C find "$ROOT/Database" -maxdepth 1 -type f -name '*.sql' | LC_ALL=C sort)
    fi
    for f in "${files[@]}"; do
        say "loading ${f#"$ROOT"/}"
        PGPASSWORD="$DB_PASSWORD" PGOPTIONS="-c client_min_messages=warning" \
            psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$pgport" -U "$DB_USER" -d "$DB_NAME" -f "$f" >/dev/null \
            || die "loading $f failed"
    done

    # The stand-in.
    local standin_log="${SQLSERVER_STANDIN_LOG:-$state/sqlserver.log}"
    : >"$standin_log"
    nohup dotnet "$STANDIN_DLL" 127.0.0.1 "$sqlserver_port" \
        "Host=127.0.0.1;Port=$pgport;Database=$DB_NAME;Timeout=30" >>"$standin_log" 2>&1 </dev/null &
    local pid=$!
    echo "$pid" >"$state/sqlserver.pid"
    tries=0
    until grep -q "listening on" "$standin_log" 2>/dev/null && port_in_use "$sqlserver_port"; do
        if ! kill -0 "$pid" 2>/dev/null; then
            cat "$standin_log" >&2
            die "the SQL Server stand-in exited"
        fi
        tries=$((tries + 1))
        [ $tries -lt 600 ] || die "the SQL Server stand-in did not start listening on port $sqlserver_port"
        sleep 0.1
    done

    {
        printf 'export SQLSERVER_PORT=%q\n' "$sqlserver_port"
        printf 'export EVTENIA_CONNECTION_STRING=%q\n' \
            "Data Source=127.0.0.1,$sqlserver_port;Initial Catalog=$DB_NAME;User ID=$DB_USER;Password=$DB_PASSWORD;"
        printf 'export PGHOST=%q\n' 127.0.0.1
        printf 'export PGPORT=%q\n' "$pgport"
        printf 'export PGDATABASE=%q\n' "$DB_NAME"
        printf 'export PGUSER=%q\n' "$DB_USER"
        printf 'export PGPASSWORD=%q\n' "$DB_PASSWORD"
    } >"$state/env"
    say "PostgreSQL on 127.0.0.1:$pgport, SQL Server stand-in on 127.0.0.1:$sqlserver_port (state in $state)"
}

# stop_state STATE_DIR: stops whatever runs there and removes the folder. Safe to repeat.
stop_state() {
    local state="$1"
    [ -d "$state" ] || return 0
    local pid
    if [ -f "$state/sqlserver.pid" ]; then
        pid="$(cat "$state/sqlserver.pid")"
        if [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null && grep -qa "SqlServer.dll" "/proc/$pid/cmdline" 2>/dev/null; then
            kill "$pid" 2>/dev/null || true
            local i
            for i in $(seq 50); do
                kill -0 "$pid" 2>/dev/null || break
                sleep 0.1
            done
            kill -9 "$pid" 2>/dev/null || true
        fi
    fi
    if [ -f "$state/pgdata/postmaster.pid" ]; then
        as_pg "$PGBIN/pg_ctl" -D "$state/pgdata" -m fast -w -t 30 stop >/dev/null 2>&1 \
            || as_pg "$PGBIN/pg_ctl" -D "$state/pgdata" -m immediate -w stop >/dev/null 2>&1 || true
    fi
    rm -rf "$state"
}

cmd="${1:-}"
case "$cmd" in
    start)
        state="$(default_state)"
        if [ -f "$state/env" ] && kill -0 "$(cat "$state/sqlserver.pid" 2>/dev/null || echo 0)" 2>/dev/null; then
            say "already running (state in $state)"
        else
            stop_state "$state"
            trap 'stop_state "$state"' EXIT
            start_state "$state"
            trap - EXIT
        fi
        cat "$state/env"
        ;;
    stop)
        stop_state "$(default_state)"
        ;;
    run)
        shift
        [ $# -gt 0 ] || die "usage: $0 run CMD [ARGS...]"
        base="$(scratch_base)"
        state="$(mktemp -d "$base/evtenia-database-run.XXXXXX")"
        trap 'stop_state "$state"' EXIT
        trap 'exit 130' INT
        trap 'exit 143' TERM
        start_state "$state"
        # shellcheck disable=SC1091
        source "$state/env"
        set +e
        "$@"
        rc=$?
        set -e
        exit "$rc"
        ;;
    *)
        echo "usage: $0 start | stop | run CMD [ARGS...]" >&2
        exit 2
        ;;
esac
