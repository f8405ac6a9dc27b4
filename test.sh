#!/usr/bin/env bash
# Builds BookingWeb, starts it with a fresh database, MariaDB, the stubs and the host, runs every
# test in tests/ against it over HTTP, and stops what it started.
set -eu
. "$(dirname "$0")/run/lib.sh"
bk_install
bk_build
BK_RUN=$(mktemp -d /tmp/bookingweb-test.XXXXXX)
trap 'bk_stop; rm -rf "$BK_RUN"' EXIT
trap 'exit 130' INT TERM
bk_start "$BK_RUN"
BOOKING_URL=http://127.0.0.1:$BK_PORT BOOKING_SITE=$BK_SITE BOOKING_MAIL_OUTBOX=$BK_RUN/mail-outbox BOOKING_DB="Server=127.0.0.1;Port=$BK_DB_PORT;Database=booking;User ID=booking;Password=booking" \
    dotnet test "$BK_ROOT/tests/BookingWeb.Tests/BookingWeb.Tests.csproj" -nologo
