#!/bin/sh
# Stand-in for the vendor's update server: serves FOLDER (the update list and the update zips) over
# HTTP on 127.0.0.1:PORT with Python's own http.server, and records every request it answers, one
# line each ("... "GET /list.csv HTTP/1.1" 200 -"), in LOG.
# usage: server.sh FOLDER [PORT (8765)] [LOG (FOLDER/requests.log)]
[ $# -ge 1 ] || { echo "usage: $0 FOLDER [PORT] [LOG]" >&2; exit 2; }
LOG=$(realpath -m "${3:-$1/requests.log}")
cd "$1" || exit 1
exec python3 -u -m http.server "${2:-8765}" --bind 127.0.0.1 >>"$LOG" 2>&1
