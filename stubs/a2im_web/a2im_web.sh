#!/usr/bin/env bash
# Start script of the a2im_web stand-in: serves this folder's ASMX services with Debian's
# fastcgi-mono-server4 on 127.0.0.1:FCGI_PORT behind nginx on 127.0.0.1:PORT, and stops both by
# the process ids it kept in run/.
#   a2im_web.sh start [PORT [FCGI_PORT [APP_FOLDER]]]    (3523, PORT+1, this folder)
#   a2im_web.sh stop [APP_FOLDER]
set -e
cmd=$1
if [ "$cmd" = stop ]; then
    run=$(cd "${2:-$(dirname "$0")}" && pwd)/run
    for p in "$run"/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null; rm -f "$p"; done
    exit 0
fi
[ "$cmd" = start ] || { echo "usage: $0 start [PORT [FCGI_PORT [APP_FOLDER]]] | stop [APP_FOLDER]" >&2; exit 2; }
port=${2:-3523}
fport=${3:-$((port + 1))}
app=$(cd "${4:-$(dirname "$0")}" && pwd)
run=$app/run
mkdir -p "$run/tmp"

wait_for() {
    for _ in $(seq 1 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.1
    done
    echo "nothing answers on 127.0.0.1:$1" >&2
    return 1
}

fastcgi-mono-server4 /applications=/a2im_web:"$app/" /socket=tcp:127.0.0.1:"$fport" \
    /logfile="$run/fastcgi.log" /loglevels=Standard > "$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"
wait_for "$fport"

cat > "$run/nginx.conf" <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { }
http {
    access_log off;
    client_body_temp_path $run/tmp;
    fastcgi_temp_path $run/tmp;
    proxy_temp_path $run/tmp;
    uwsgi_temp_path $run/tmp;
    scgi_temp_path $run/tmp;
    server {
        listen 127.0.0.1:$port;
        root $(dirname "$app");
        location /a2im_web/ {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fport;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -p "$run/"
wait_for "$port"
echo "a2im_web on http://127.0.0.1:$port/a2im_web/"
