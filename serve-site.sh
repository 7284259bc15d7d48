#!/usr/bin/env bash
# Serves a site's web root on 127.0.0.1 for the sites' start.sh scripts: nginx in front of
# fastcgi-mono-server4 (FastCGI on the port + 1000), with its config, logs and pids in
# $TMPDIR/NAME. The environment (MONO_IOMAP, SBO_DATA_DIR) is handed on to the site.
#   serve-site.sh NAME ROOT PORT INDEX   starts it, stopping a running one first
#   serve-site.sh NAME stop              stops it
set -euo pipefail
name="$1"
run="${TMPDIR:-/tmp}/$name"

for proc in nginx fastcgi; do
  if [ -f "$run/$proc.pid" ]; then
    pid="$(cat "$run/$proc.pid")"
    kill "$pid" 2>/dev/null || true
    # Mono takes a few seconds to exit; the next start needs its port.
    for _ in $(seq 1 30); do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
    rm -f "$run/$proc.pid"
  fi
done
[ "${2:-}" = "stop" ] && exit 0

root="$2"
port="$3"
index="$4"
fastcgi_port=$((port + 1000))
mkdir -p "$run"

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
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$port;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index $index;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fastcgi_port;
    }
  }
}
CONF

# fastcgi-mono-server4 changes to the web root, so the site's relative settings are read there.
nohup fastcgi-mono-server4 --root="$root" --applications=/:. --socket=tcp:127.0.0.1:$fastcgi_port \
  > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
for _ in $(seq 1 60); do
  (echo > /dev/tcp/127.0.0.1/$fastcgi_port) 2>/dev/null && break
  sleep 1
done
nginx -c "$run/nginx.conf"
