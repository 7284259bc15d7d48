#!/usr/bin/env bash
# Starts the customer portal (B1CustomerPortal) on http://127.0.0.1:8002/ (../serve-site.sh: nginx in
# front of fastcgi-mono-server4), web root src. Its enabler (web.config: http://127.0.0.1:8017) is the
# enabler's admin site, started beside it by 017_B1ServerWeb/start.sh unless it already answers.
# `start.sh stop` stops the portal (017_B1ServerWeb/start.sh stop stops the enabler).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src"
if [ "${1:-}" = "stop" ]; then
  "$here/../serve-site.sh" b1customerportal stop
  exit 0
fi

if ! (echo > /dev/tcp/127.0.0.1/8017) 2>/dev/null; then
  "$here/../017_B1ServerWeb/start.sh"
fi

dotnet build "$here/B1CustomerPortal.csproj" -v q -nologo

mkdir -p "$root/customerData"
export MONO_IOMAP=all
"$here/../serve-site.sh" b1customerportal "$root" 8002 index.aspx
echo "B1CustomerPortal: http://127.0.0.1:8002/login/login.aspx"
