#!/usr/bin/env bash
# Starts the CRM server stand-in, writes messages.xml with the setup program as an install does,
# then serves the site through fastcgi-mono-server4 behind nginx. Ctrl-C stops all of it.
# CRM_PORT, WEB_PORT and FASTCGI_PORT change the ports; SITE names another copy of the site folder.
set -euo pipefail
cd "$(dirname "$0")"
CRM_PORT=${CRM_PORT:-5555}
WEB_PORT=${WEB_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE=$(cd "${SITE:-002_ISVLookup/web}" && pwd)
./build.sh mono-devel mono-fastcgi-server4 nginx-light
if [ "$SITE" != "$PWD/002_ISVLookup/web" ]; then
    cp -r 002_ISVLookup/web/bin "$SITE/"
fi

run=$(mktemp -d)
pids=()
stop() {
    local status=$?
    trap - EXIT INT TERM
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$run"
    exit "$status"
}
trap stop EXIT INT TERM

wait_for_port() {
    for _ in $(seq 1 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "Nothing answers on port $1." >&2
    exit 1
}

mono stubs/CrmServer/bin/Debug/net48/CrmServer.exe "$CRM_PORT" &
pids+=($!)
wait_for_port "$CRM_PORT"
(cd "$SITE/customLookup" && mono "$OLDPWD/001_Setup/bin/Debug/net48/Setup.exe" "127.0.0.1:$CRM_PORT")

fastcgi-mono-server4 "/applications=/:$SITE" "/socket=tcp:127.0.0.1:$FASTCGI_PORT" &
pids+=($!)
mkdir -p "$run/temp"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/temp;
    fastcgi_temp_path $run/temp;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -g "daemon off;" &
pids+=($!)
wait_for_port "$FASTCGI_PORT"
wait_for_port "$WEB_PORT"

echo "Lookup page: http://127.0.0.1:$WEB_PORT/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=smi"
echo "Service:     http://127.0.0.1:$WEB_PORT/customLookup/CustomLookupService.asmx"
echo "Ready. Ctrl-C stops it."
wait
