#!/usr/bin/env bash
# Starts the employee query portal (QueryPortalTool) on http://127.0.0.1:8041/ : nginx in front of
# fastcgi-mono-server4, web root src/QueryPortalTool, with the enabler's site beside it
# (017_B1ServerWeb/start.sh, http://127.0.0.1:8017/), which web.config's
# B1ClientEnablerConfiguration names. `start.sh stop` stops both.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src/QueryPortalTool"
port=8041
fastcgi_port=9041
run="${TMPDIR:-/tmp}/queryportaltool"

stop() {
  for name in nginx fastcgi; do
    if [ -f "$run/$name.pid" ]; then
      pid="$(cat "$run/$name.pid")"
      kill "$pid" 2>/dev/null || true
      # Mono takes a few seconds to exit; the next start needs its port.
      for _ in $(seq 1 30); do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
      rm -f "$run/$name.pid"
    fi
  done
}
stop
if [ "${1:-}" = "stop" ]; then
  "$here/../017_B1ServerWeb/start.sh" stop
  exit 0
fi

"$here/../017_B1ServerWeb/start.sh"

# The build also copies the report viewer's markup (040) into the web root's reporting/.
dotnet build "$here/QueryPortalTool.csproj" -v q -nologo

mkdir -p "$run" "$root/logs"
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
echo "QueryPortalTool: http://127.0.0.1:$port/login.aspx (logs and pids in $run, site log in $root/logs)"
