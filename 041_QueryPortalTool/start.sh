#!/usr/bin/env bash
# Starts the employee query portal (QueryPortalTool) on http://127.0.0.1:8041/ (../serve-site.sh:
# nginx in front of fastcgi-mono-server4), web root src/QueryPortalTool, with the enabler's site
# beside it (017_B1ServerWeb/start.sh, http://127.0.0.1:8017/), which web.config's
# B1ClientEnablerConfiguration names. `start.sh stop` stops both.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
root="$here/src/QueryPortalTool"
if [ "${1:-}" = "stop" ]; then
  "$here/../serve-site.sh" queryportaltool stop
  "$here/../017_B1ServerWeb/start.sh" stop
  exit 0
fi

"$here/../017_B1ServerWeb/start.sh"

# The build also copies the report viewer's markup (040) into the web root's reporting/.
dotnet build "$here/QueryPortalTool.csproj" -v q -nologo

mkdir -p "$root/logs"
export MONO_IOMAP=all
"$here/../serve-site.sh" queryportaltool "$root" 8041 Default.aspx
echo "QueryPortalTool: http://127.0.0.1:8041/login.aspx (site log in $root/logs)"
