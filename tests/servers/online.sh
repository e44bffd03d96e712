#!/usr/bin/env bash
# The stand-in for the Microsoft sign-in service and Graph (stubs/OnlineServices) on 127.0.0.1:443,
# with login.microsoftonline.com and graph.microsoft.com mapped to 127.0.0.1 and a certificate from
# ca.sh. It restarts only the service it started before.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
state=$("$here/ca.sh" online login.microsoftonline.com graph.microsoft.com)
for name in login.microsoftonline.com graph.microsoft.com; do
	grep -q "127.0.0.1 $name" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
mkdir -p "$state/online"
if [ -f "$state/online/pid" ] && kill -0 "$(cat "$state/online/pid")" 2>/dev/null; then
	pid=$(cat "$state/online/pid")
	kill "$pid"
	for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
fi
dotnet build -v q -nologo -o "$state/online/bin" "$here/../../stubs/OnlineServices/OnlineServices.csproj" >/dev/null
nohup dotnet "$state/online/bin/OnlineServices.dll" "$state/ca/online" >"$state/online/log" 2>&1 &
echo $! > "$state/online/pid"
for _ in $(seq 100); do curl -sf -o /dev/null https://graph.microsoft.com/_stub/state && break; sleep 0.2; done
echo "sign-in and Graph stand-in on 127.0.0.1:443 ($state)"
