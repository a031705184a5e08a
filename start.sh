#!/usr/bin/env bash
# Serves the app on http://127.0.0.1:8080: PostgreSQL and the database if missing, the build,
# fastcgi-mono-server4 and nginx. `./start.sh stop` stops the two servers it started.
set -e
cd "$(dirname "$0")"
if [ "$1" = stop ]; then
    kill "$(cat /tmp/norbedex-fastcgi.pid)" "$(cat /tmp/norbedex-nginx.pid)"
    exit
fi
./db.sh norbedex
dotnet build src -v q -nologo
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > /tmp/norbedex-fastcgi.log 2>&1 &
echo $! > /tmp/norbedex-fastcgi.pid
nginx -c "$PWD/nginx.conf"
for try in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Home/SignIn && break; sleep 1; done
echo "Serving http://127.0.0.1:8080/ (stop: ./start.sh stop)"
