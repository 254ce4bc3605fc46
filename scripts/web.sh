#!/bin/sh
# The web shop (Telnoren.Web): nginx in front of fastcgi-mono-server4, with the database.
#   ./scripts/web.sh start   start PostgreSQL (scripts/db.sh), the application server, nginx and
#                            the PayPal stand-in (stubs/PayPalStandIn, on 127.0.0.1:$PAYPAL_PORT);
#                            the shop answers on http://127.0.0.1:$WEB_PORT/
#   ./scripts/web.sh stop    stop the PayPal stand-in, nginx, the application server and PostgreSQL
# Build the site first (dotnet build Telnoren.slnx): the site is the folder Telnoren.Web with
# its bin/. Config, pid files and logs live under run/web (ports in scripts/settings.sh).
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
cd "$ROOT"
. scripts/settings.sh

SITE="$ROOT/Telnoren.Web"
RUN="$ROOT/run/web"
NGINX_CONF="$RUN/nginx.conf"
MONO_PID="$RUN/fastcgi.pid"
NGINX_PID="$RUN/nginx.pid"
PAYPAL_PID="$RUN/paypal.pid"
PAYPAL_EXE="$ROOT/stubs/PayPalStandIn/bin/Debug/net48/PayPalStandIn.exe"

running() {
    [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null
}

write_nginx_conf() {
    mkdir -p "$RUN/tmp"
    chmod 777 "$RUN/tmp"
    cat > "$NGINX_CONF" <<CONF
worker_processes 1;
pid $NGINX_PID;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$WEB_PORT;
        server_name localhost;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            # Request.Url's host is the one the browser asked for (absolute links, PayPal's return).
            fastcgi_param SERVER_NAME \$host;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
}

start() {
    if [ ! -f "$SITE/bin/Telnoren.Web.dll" ]; then
        echo "web.sh: $SITE/bin/Telnoren.Web.dll is missing; build first (dotnet build Telnoren.slnx)" >&2
        exit 1
    fi
    if [ ! -f "$PAYPAL_EXE" ]; then
        echo "web.sh: $PAYPAL_EXE is missing; build first (dotnet build Telnoren.slnx)" >&2
        exit 1
    fi
    ./scripts/db.sh start
    mkdir -p "$RUN"
    if ! running "$PAYPAL_PID"; then
        PAYPAL_PORT="$PAYPAL_PORT" setsid mono "$PAYPAL_EXE" >>"$RUN/paypal.log" 2>&1 </dev/null &
        echo $! > "$PAYPAL_PID"
    fi
    if ! running "$MONO_PID"; then
        setsid fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:"$FASTCGI_PORT" \
            >>"$RUN/fastcgi.log" 2>&1 </dev/null &
        echo $! > "$MONO_PID"
    fi
    if ! running "$NGINX_PID"; then
        write_nginx_conf
        nginx -c "$NGINX_CONF" -p "$RUN" -g "daemon on;" 2>>"$RUN/nginx-error.log"
    fi
    # Wait until the application server takes requests (the first one also compiles the views)
    # and the stand-in answers.
    i=0
    until curl -sf -o /dev/null "http://127.0.0.1:$WEB_PORT/Content/Site.css"; do
        i=$((i + 1))
        if [ $i -ge 60 ] || ! running "$MONO_PID"; then
            echo "web.sh: the application server did not start; see $RUN/fastcgi.log" >&2
            exit 1
        fi
        sleep 1
    done
    until curl -s -o /dev/null "http://127.0.0.1:$PAYPAL_PORT/"; do
        i=$((i + 1))
        if [ $i -ge 60 ] || ! running "$PAYPAL_PID"; then
            echo "web.sh: the PayPal stand-in did not start; see $RUN/paypal.log" >&2
            exit 1
        fi
        sleep 1
    done
    echo "Web shop on http://127.0.0.1:$WEB_PORT/, PayPal stand-in on http://127.0.0.1:$PAYPAL_PORT/"
}

stop() {
    if running "$PAYPAL_PID"; then
        kill "$(cat "$PAYPAL_PID")"
    fi
    rm -f "$PAYPAL_PID"
    if running "$NGINX_PID"; then
        nginx -c "$NGINX_CONF" -p "$RUN" -s quit 2>/dev/null || kill "$(cat "$NGINX_PID")"
    fi
    if running "$MONO_PID"; then
        kill "$(cat "$MONO_PID")"
        i=0
        while running "$MONO_PID" && [ $i -lt 20 ]; do sleep 0.5; i=$((i + 1)); done
        running "$MONO_PID" && kill -9 "$(cat "$MONO_PID")"
    fi
    rm -f "$MONO_PID"
    ./scripts/db.sh stop
}

case "$1" in
    start) start ;;
    stop) stop ;;
    *)
        echo "usage: $0 start | stop" >&2
        exit 2
        ;;
esac
