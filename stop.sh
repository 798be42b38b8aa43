#!/bin/bash
# Stops what start.sh started (PostgreSQL keeps running).
RUN=${COMWELNOZA_DATA:-/var/lib/comwelnoza}/run
[ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null
for name in fastcgi sqlserver license; do
  [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null
  rm -f "$RUN/$name.pid"
done
pkill -f "mono.*fastcgi-mono-server4" 2>/dev/null
exit 0
