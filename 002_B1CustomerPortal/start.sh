#!/usr/bin/env bash
# Starts the customer portal (B1CustomerPortal) on http://127.0.0.1:8002/ : nginx in front of
# fastcgi-mono-server4, web root src. Its enabler (web.config: http://127.0.0.1:8017) is the
# enabler's admin site, started beside it by 017_B1ServerWeb/start.sh unless it already answers.
# `start.sh stop` stops the portal (017_B1ServerWeb/start.sh stop stops the enabler).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src"
port=8002
fastcgi_port=9002
run="${TMPDIR:-/tmp}/b1customerportal"

stop() {
  for name in nginx fastcgi; do
    if [ -f "$run/$name.pid" ]; then
      kill "$(cat "$run/$name.pid")" 2>/dev/null || true
      rm -f "$run/$name.pid"
    fi
  done
}
stop
[ "${1:-}" = "stop" ] && exit 0

if ! (echo > /dev/tcp/127.0.0.1/8017) 2>/dev/null && [ -x "$here/../017_B1ServerWeb/start.sh" ]; then
  "$here/../017_B1ServerWeb/start.sh"
fi

dotnet build "$here/B1CustomerPortal.csproj" -v q -nologo

mkdir -p "$run" "$root/customerData"
export MONO_IOMAP=all

cat > "$run/nginx.conf" <<CONF
user root;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/client_body;
  fastcgi_temp_path $run/fastcgi_temp;
  proxy_temp_path $run/proxy_temp;
  uwsgi_temp_path $run/uwsgi_temp;
  scgi_temp_path $run/scgi_temp;
  server {
    listen 127.0.0.1:$port;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index index.aspx;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
CONF

nohup fastcgi-mono-server4 --root="$root" --applications=/:. --socket=tcp:127.0.0.1:$fastcgi_port \
  > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
for _ in $(seq 1 60); do
  (echo > /dev/tcp/127.0.0.1/$fastcgi_port) 2>/dev/null && break
  sleep 1
done
nginx -c "$run/nginx.conf"
echo "B1CustomerPortal: http://127.0.0.1:$port/login/login.aspx (logs and pids in $run)"
