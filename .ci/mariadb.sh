#!/usr/bin/env bash
# Private MariaDB for the tests of Slagerij.Core.Data (and others): 127.0.0.1:3307, root without password, data under /tmp.
#   .ci/mariadb.sh start   installs Debian mariadb-server when missing, starts the server, waits until it answers
#   .ci/mariadb.sh stop    shuts that server down
# Tests connect with SLAGERIJ_TEST_DB="server=127.0.0.1;port=3307;user=root;password=;"
set -euo pipefail

PORT="${MARIADB_PORT:-3307}"
BASE="${MARIADB_DIR:-/tmp/slagerij-mariadb-$PORT}"
DATA="$BASE/data"
SOCK="$BASE/mariadb.sock"
PIDFILE="$BASE/mariadb.pid"
LOG="$BASE/mariadb.log"

as_root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }

find_bin() { # first of the names on PATH or in /usr/sbin, /usr/bin
    local n
    for n in "$@"; do
        if command -v "$n" >/dev/null 2>&1; then command -v "$n"; return 0; fi
        for d in /usr/sbin /usr/bin; do [ -x "$d/$n" ] && { echo "$d/$n"; return 0; }; done
    done
    return 1
}

install_server() {
    echo "mariadb.sh: installing mariadb-server" >&2
    # keep the package's own service from starting; only the private instance below runs
    local policy=""
    if [ ! -e /usr/sbin/policy-rc.d ]; then
        policy=/usr/sbin/policy-rc.d
        printf '#!/bin/sh\nexit 101\n' | as_root tee "$policy" >/dev/null
        as_root chmod +x "$policy"
    fi
    local rc=0
    as_root env DEBIAN_FRONTEND=noninteractive apt-get -o DPkg::Lock::Timeout=600 update -q \
        && as_root env DEBIAN_FRONTEND=noninteractive apt-get -o DPkg::Lock::Timeout=600 install -y -q \
            --no-install-recommends mariadb-server mariadb-client \
        || rc=$?
    if [ -n "$policy" ]; then as_root rm -f "$policy"; fi
    return $rc
}

ping_server() {
    "$ADMIN" --no-defaults --protocol=tcp -h127.0.0.1 -P"$PORT" -uroot ping >/dev/null 2>&1
}

start() {
    if ! find_bin mariadbd mysqld >/dev/null; then install_server; fi
    SERVER=$(find_bin mariadbd mysqld)
    INSTALLDB=$(find_bin mariadb-install-db mysql_install_db)
    ADMIN=$(find_bin mariadb-admin mysqladmin)

    if [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null && ping_server; then
        echo "mariadb.sh: already running on 127.0.0.1:$PORT (pid $(cat "$PIDFILE"))"
        return 0
    fi

    mkdir -p "$BASE"
    if [ ! -d "$DATA/mysql" ]; then
        # normal auth: root@localhost gets an empty password that works over TCP (no unix_socket plugin)
        "$INSTALLDB" --no-defaults --datadir="$DATA" --user="$(id -un)" \
            --auth-root-authentication-method=normal --skip-test-db >"$BASE/install.log" 2>&1 \
            || { cat "$BASE/install.log" >&2; exit 1; }
    fi

    nohup "$SERVER" --no-defaults --datadir="$DATA" --port="$PORT" --bind-address=127.0.0.1 \
        --socket="$SOCK" --pid-file="$PIDFILE" --user="$(id -un)" --skip-name-resolve \
        --log-error="$LOG" >/dev/null 2>&1 &
    local pid=$!

    for _ in $(seq 1 120); do
        if ping_server; then echo "mariadb.sh: running on 127.0.0.1:$PORT (pid $pid)"; return 0; fi
        if ! kill -0 "$pid" 2>/dev/null; then break; fi
        sleep 0.5
    done
    echo "mariadb.sh: server did not answer on 127.0.0.1:$PORT" >&2
    [ -f "$LOG" ] && tail -n 30 "$LOG" >&2
    exit 1
}

stop() {
    if [ ! -f "$PIDFILE" ]; then echo "mariadb.sh: not running"; return 0; fi
    local pid; pid=$(cat "$PIDFILE")
    if kill -0 "$pid" 2>/dev/null; then
        kill "$pid"
        for _ in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    fi
    rm -f "$PIDFILE"
    echo "mariadb.sh: stopped"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
