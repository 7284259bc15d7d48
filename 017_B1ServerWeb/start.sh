#!/usr/bin/env bash
# Starts the enabler's admin site (B1ServerWeb) on http://127.0.0.1:8017/ (../serve-site.sh: nginx in
# front of fastcgi-mono-server4), web root src/B1ServerWeb, the DI stand-in's company SBODEMO in
# $SBO_DATA_DIR (default: $TMPDIR/b1serverweb/data). The port is the Host that
# src/B1ServerWeb/App_Data/EnablerConfig.xml names. `start.sh stop` stops it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src/B1ServerWeb"
if [ "${1:-}" = "stop" ]; then
  "$here/../serve-site.sh" b1serverweb stop
  exit 0
fi

dotnet build "$here/B1ServerWeb.csproj" -v q -nologo

export MONO_IOMAP=all
export SBO_DATA_DIR="${SBO_DATA_DIR:-${TMPDIR:-/tmp}/b1serverweb/data}"
mkdir -p "$SBO_DATA_DIR" "$root/logs"
[ -f "$SBO_DATA_DIR/SBODEMO.db" ] || : > "$SBO_DATA_DIR/SBODEMO.db"

"$here/../serve-site.sh" b1serverweb "$root" 8017 Default.aspx
echo "B1ServerWeb: http://127.0.0.1:8017/index.aspx (SBO_DATA_DIR=$SBO_DATA_DIR)"
