#!/usr/bin/env bash
# Private RabbitMQ for the shop scale's office jobs (EasyNetQ): 127.0.0.1:5672, user guest/guest, data under /tmp.
#   .ci/rabbitmq.sh start   installs Debian rabbitmq-server when missing, starts the broker, waits until it answers
#   .ci/rabbitmq.sh stop    shuts that broker down
# The program and the tests connect with MINOZA_RABBITMQ="host=localhost" (the default).
set -euo pipefail

PORT="${RABBITMQ_PORT:-5672}"
BASE="${RABBITMQ_DIR:-/tmp/minoza-rabbitmq-$PORT}"
LIBDIR=/usr/lib/rabbitmq/bin

as_root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }

install_server() {
    echo "rabbitmq.sh: installing rabbitmq-server" >&2
    # keep the package's own service from starting; only the private broker below runs
    local policy=""
    if [ ! -e /usr/sbin/policy-rc.d ]; then
        policy=/usr/sbin/policy-rc.d
        printf '#!/bin/sh\nexit 101\n' | as_root tee "$policy" >/dev/null
        as_root chmod +x "$policy"
    fi
    local rc=0
    as_root env DEBIAN_FRONTEND=noninteractive apt-get -o DPkg::Lock::Timeout=600 update -q \
        && as_root env DEBIAN_FRONTEND=noninteractive apt-get -o DPkg::Lock::Timeout=600 install -y -q \
            --no-install-recommends rabbitmq-server \
        || rc=$?
    if [ -n "$policy" ]; then as_root rm -f "$policy"; fi
    return $rc
}

# everything the broker and rabbitmqctl need to find this private node
setup_env() {
    mkdir -p "$BASE/home" "$BASE/mnesia" "$BASE/log"
    export HOME="$BASE/home"                       # holds the private .erlang.cookie
    export RABBITMQ_NODENAME="minoza-$PORT@localhost"
    export RABBITMQ_NODE_IP_ADDRESS=127.0.0.1
    export RABBITMQ_NODE_PORT="$PORT"
    export RABBITMQ_DIST_PORT=$((PORT + 20000))
    export RABBITMQ_MNESIA_BASE="$BASE/mnesia"
    export RABBITMQ_LOG_BASE="$BASE/log"
    export RABBITMQ_PID_FILE="$BASE/rabbitmq.pid"
    export RABBITMQ_ENABLED_PLUGINS_FILE="$BASE/enabled_plugins"
    export RABBITMQ_CONFIG_FILE="$BASE/rabbitmq"   # none there: defaults
    export RABBITMQ_ADVANCED_CONFIG_FILE="$BASE/advanced.config"
    export ERL_EPMD_ADDRESS=127.0.0.1
    [ -f "$RABBITMQ_ENABLED_PLUGINS_FILE" ] || echo "[]." >"$RABBITMQ_ENABLED_PLUGINS_FILE"
}

ping_server() { "$LIBDIR/rabbitmqctl" -q -t 5 await_startup >/dev/null 2>&1; }

port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; }

start() {
    [ -x "$LIBDIR/rabbitmq-server" ] || install_server
    setup_env

    if port_open && ping_server; then
        echo "rabbitmq.sh: already running on 127.0.0.1:$PORT"
        return 0
    fi

    nohup "$LIBDIR/rabbitmq-server" >"$BASE/server.out" 2>&1 &
    local pid=$!
    echo "$pid" >"$BASE/launcher.pid"

    for _ in $(seq 1 120); do
        if port_open && ping_server; then echo "rabbitmq.sh: running on 127.0.0.1:$PORT (pid $pid)"; return 0; fi
        if ! kill -0 "$pid" 2>/dev/null; then break; fi
        sleep 1
    done
    echo "rabbitmq.sh: broker did not answer on 127.0.0.1:$PORT" >&2
    tail -n 30 "$BASE/server.out" >&2 || true
    exit 1
}

stop() {
    if [ ! -d "$BASE/home" ] || [ ! -x "$LIBDIR/rabbitmqctl" ]; then echo "rabbitmq.sh: not running"; return 0; fi
    setup_env
    "$LIBDIR/rabbitmqctl" -q shutdown >/dev/null 2>&1 || true
    if [ -f "$BASE/launcher.pid" ]; then
        local pid; pid=$(cat "$BASE/launcher.pid")
        for _ in $(seq 1 30); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        kill "$pid" 2>/dev/null || true
        rm -f "$BASE/launcher.pid"
    fi
    # the Erlang port mapper started with the broker (bound to 127.0.0.1)
    if command -v epmd >/dev/null 2>&1; then epmd -kill >/dev/null 2>&1 || true; fi
    echo "rabbitmq.sh: stopped"
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
