#!/usr/bin/env bash
# The start: builds everything, starts the back-office server stand-in on localhost (port $PORT,
# default 8085) with the example sales rows, points the cash server's config.xml at it, then starts
# the front stand-in with the plug-in. Arguments go to the front: currency, its digits, till number.
set -eu
cd "$(dirname "$0")"
port=${PORT:-8085}
dotnet build PosDashboard.sln -nologo -v q
config="${XDG_CONFIG_HOME:-$HOME/.config}/Talrodex/CashServer"
mkdir -p "$config"
echo "<config><serverUrl>http://localhost:$port</serverUrl></config>" > "$config/config.xml"
mono stubs/TalrodexServer/bin/Debug/net48/TalrodexServer.exe "http://localhost:$port/" Talrodex YOUR_PASSWORD_HASH stubs/TalrodexServer/sales.json &
server=$!
trap 'kill $server' EXIT
sleep 1
mono stubs/FrontHost/bin/Debug/net48/FrontHost.exe "$@"
