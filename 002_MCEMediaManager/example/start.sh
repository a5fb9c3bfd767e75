#!/usr/bin/env bash
# Starts the web panel stand-in with its data file, writes the add-in's settings for this machine
# into a registry store of its own, runs the host example under Mono and stops the stand-in after.
# Usage: 002_MCEMediaManager/example/start.sh [PORT]   (after `dotnet build` at the root)
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
port=${1:-8080}
export MONO_REGISTRY_PATH=$(mktemp -d)
key="$MONO_REGISTRY_PATH/LocalMachine/software/mce media manager"
mkdir -p "$key"
cat > "$key/values.xml" <<XML
<values>
<value name="uTorrentServer" type="string">127.0.0.1</value>
<value name="uTorrentUsername" type="string">admin</value>
<value name="uTorrentPassword" type="string">secret</value>
<value name="uTorrentPort" type="int">$port</value>
</values>
XML
mono "$root/stubs/WebPanel/bin/Debug/net48/WebPanel.exe" "$port" admin secret "$root/stubs/WebPanel/data.json" &
panel=$!
trap 'kill $panel; rm -rf "$MONO_REGISTRY_PATH"' EXIT
sleep 1
# The show feed's requests go through the stand-in as a proxy; the panel is reached directly.
http_proxy=http://127.0.0.1:$port no_proxy=127.0.0.1 mono "$root/002_MCEMediaManager/example/bin/Debug/net48/MCEHost.exe"
