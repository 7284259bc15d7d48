#!/usr/bin/env bash
# Starts the enabler's admin site (B1ServerWeb) on http://127.0.0.1:8017/ : nginx in front of
# fastcgi-mono-server4, web root src/B1ServerWeb, the DI stand-in's company SBODEMO in
# $SBO_DATA_DIR (default: the run folder's data/). The port is the Host that
# src/B1ServerWeb/App_Data/EnablerConfig.xml names. `start.sh stop` stops it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src/B1ServerWeb"
port=8017
fastcgi_port=9017
run="${TMPDIR:-/tmp}/b1serverweb"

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

dotnet build "$here/B1ServerWeb.csproj" -v q -nologo

mkdir -p "$run/data" "$root/logs"
export MONO_IOMAP=all
export SBO_DATA_DIR="${SBO_DATA_DIR:-$run/data}"
[ -f "$SBO_DATA_DIR/SBODEMO.db" ] || : > "$SBO_DATA_DIR/SBODEMO.db"

cat > "$run/nginx.conf" <<EOF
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
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$port;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index Default.aspx;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
EOF

# fastcgi-mono-server4 changes to the web root, so the site's relative settings are read there.
nohup fastcgi-mono-server4 --root="$root" --applications=/:. --socket=tcp:127.0.0.1:$fastcgi_port \
  > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
for _ in $(seq 1 60); do
  (echo > /dev/tcp/127.0.0.1/$fastcgi_port) 2>/dev/null && break
  sleep 1
done
nginx -c "$run/nginx.conf"
echo "B1ServerWeb: http://127.0.0.1:$port/index.aspx (logs and pids in $run; SBO_DATA_DIR=$SBO_DATA_DIR)"
