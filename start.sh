#!/usr/bin/env bash
# Builds ZonosApp and starts the site on http://127.0.0.1:8080/: the Zonos stand-in (stubs/ZonosHook) at
# Web.config's zonosurl with its token, the Mono FastCGI host and nginx. Stays in the foreground.
set -e
cd "$(dirname "$0")"
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" src/ZonosApp/Web.config; }
dotnet build src/ZonosApp -v q -nologo
dotnet build stubs/ZonosHook -v q -nologo -o stubs/ZonosHook/bin/out
mkdir -p logs
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
dotnet stubs/ZonosHook/bin/out/ZonosHook.dll "$(setting zonosurl)" "$(setting servicetokenvalue)" &
fastcgi-mono-server4 /applications=/:src/ZonosApp /socket=tcp:127.0.0.1:9000 &
nginx -c nginx.conf -p "$PWD/" &
wait $!
