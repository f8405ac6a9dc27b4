#!/usr/bin/env bash
# Builds and starts BookingWeb with MariaDB, the stubs and the host on 127.0.0.1 (Ctrl-C stops it).
# The database lives in .run/ and is made from db/schema.sql + db/seed.sql the first time.
set -eu
. "$(dirname "$0")/run/lib.sh"
bk_install
bk_build
trap bk_stop EXIT
trap 'exit 130' INT TERM
bk_start "$BK_ROOT/.run"
echo "BookingWeb: http://127.0.0.1:$BK_PORT/DEMO/User/Login  (mobile 13800000001, password admin123)"
wait "$(cat "$BK_RUN/mysqld.pid")"
