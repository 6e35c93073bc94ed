#!/usr/bin/env bash
# Ends what scripts/start.sh started.
source "$(dirname "${BASH_SOURCE[0]}")/common.sh"
[ -f "$RUN/nginx/nginx.pid" ] && nginx -c "$RUN/nginx/nginx.conf" -s stop 2>/dev/null || true
for p in fastcgi engine sync; do
	if [ -f "$RUN/$p.pid" ]; then kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true; rm -f "$RUN/$p.pid"; fi
done
[ -f "$RUN/dirsync.lock" ] && kill "$(cat "$RUN/dirsync.lock")" 2>/dev/null || true
rm -f "$RUN/dirsync.lock"
[ -f "$RUN/engine.lock" ] && kill "$(cat "$RUN/engine.lock")" 2>/dev/null || true
rm -f "$RUN/engine.lock"
stop_db
echo "stopped"
