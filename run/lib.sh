# Shared by start.sh and test.sh: install, build, start and stop MariaDB, the stubs and the host.
# Ports are the ones Web.config and db/seed.sql name.
BK_ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
BK_SITE=$BK_ROOT/src/BookingWeb
BK_PORT=${BK_PORT:-18080}
BK_FCGI_PORT=19000
BK_DB_PORT=33061
BK_SMTP_PORT=2525
BK_YARD_PORT=15000
BK_DISPATCH_PORT=15001
BK_PACKAGES="mono-complete mono-fastcgi-server4 nginx-light mariadb-server libgdiplus fonts-dejavu-core python3-aiosmtpd python3-pycryptodome"

bk_install() {
    local missing=""
    for p in $BK_PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
    if [ -n "$missing" ]; then
        apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
    fi
}

bk_build() {
    dotnet build "$BK_SITE/BookingWeb.csproj" -nologo -v q
}

bk_wait_port() { # port, what
    for _ in $(seq 1 60); do
        (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
        sleep 0.5
    done
    echo "$2 did not start on port $1" >&2; return 1
}

bk_port_free() {
    ! (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null
}

bk_sql() { mariadb -S "$BK_RUN/mysqld.sock" -uroot "$@"; }

# bk_start RUN_DIR: a fresh database the first time, then MariaDB, stubs, fastcgi-mono-server4, nginx
bk_start() {
    BK_RUN=$1; mkdir -p "$BK_RUN"
    for p in $BK_PORT $BK_FCGI_PORT $BK_DB_PORT $BK_SMTP_PORT $BK_YARD_PORT $BK_DISPATCH_PORT; do
        bk_port_free $p || { echo "port $p is in use: stop the other BookingWeb first" >&2; return 1; }
    done
    local fresh=""
    if [ ! -d "$BK_RUN/mysql" ]; then
        fresh=1
        mariadb-install-db --no-defaults --datadir="$BK_RUN/mysql" --user="$(whoami)" \
            --auth-root-authentication-method=normal >"$BK_RUN/mariadb-install.log" 2>&1
    fi
    mysqld --defaults-file="$BK_ROOT/db/mariadb.cnf" --datadir="$BK_RUN/mysql" --socket="$BK_RUN/mysqld.sock" \
        --port=$BK_DB_PORT --pid-file="$BK_RUN/mysqld.pid" --user="$(whoami)" >"$BK_RUN/mysqld.log" 2>&1 &
    bk_wait_port $BK_DB_PORT MariaDB || return 1
    if [ -n "$fresh" ]; then
        bk_sql -e "CREATE DATABASE booking CHARACTER SET utf8mb4;
            CREATE USER 'booking'@'127.0.0.1' IDENTIFIED VIA mysql_native_password USING PASSWORD('booking');
            GRANT ALL ON booking.* TO 'booking'@'127.0.0.1';"
        bk_sql booking <"$BK_ROOT/db/schema.sql" && bk_sql booking <"$BK_ROOT/db/seed.sql" || return 1
    fi
    # the stubs, on the ports and with the logins that db/seed.sql gives the client and its yards
    /usr/bin/python3 "$BK_ROOT/stubs/smtp_stub.py" $BK_SMTP_PORT booking@demo.local mailpass "$BK_RUN/mail-outbox" \
        >"$BK_RUN/smtp.log" 2>&1 &
    echo $! >"$BK_RUN/smtp.pid"
    /usr/bin/python3 "$BK_ROOT/stubs/yard_stub.py" $BK_YARD_PORT "$BK_ROOT/stubs/yard_data.json" >"$BK_RUN/yard.log" 2>&1 &
    echo $! >"$BK_RUN/yard.pid"
    /usr/bin/python3 "$BK_ROOT/stubs/dispatch_stub.py" $BK_DISPATCH_PORT \
        "$(sed -n 's/.*key="dispatchApiEncryptKey" value="\([^"]*\)".*/\1/p' "$BK_SITE/Web.config")" \
        "$BK_ROOT/stubs/dispatch_data.json" >"$BK_RUN/dispatch.log" 2>&1 &
    echo $! >"$BK_RUN/dispatch.pid"
    (cd "$BK_SITE" && MONO_IOMAP=all exec fastcgi-mono-server4 /applications=/:"$BK_SITE" \
        /socket=tcp:127.0.0.1:$BK_FCGI_PORT >"$BK_RUN/fastcgi.log" 2>&1) &
    echo $! >"$BK_RUN/fastcgi.pid"
    sed -e "s#@PORT@#$BK_PORT#; s#@FCGI_PORT@#$BK_FCGI_PORT#; s#@SITE@#$BK_SITE#; s#@TMP@#$BK_RUN#g" \
        "$BK_ROOT/run/nginx.conf.in" >"$BK_RUN/nginx.conf"
    nginx -c "$BK_RUN/nginx.conf" -p "$BK_RUN" 2>>"$BK_RUN/nginx-error.log"
    bk_wait_port $BK_SMTP_PORT "SMTP stub" && bk_wait_port $BK_YARD_PORT "yard stub" &&
        bk_wait_port $BK_DISPATCH_PORT "dispatch stub" && bk_wait_port $BK_FCGI_PORT fastcgi-mono-server4 && bk_wait_port $BK_PORT nginx
}

bk_stop() {
    set +e
    [ -n "${BK_RUN:-}" ] || return 0
    for f in nginx fastcgi mysqld smtp yard dispatch; do
        [ -f "$BK_RUN/$f.pid" ] && kill "$(cat "$BK_RUN/$f.pid")" 2>/dev/null
    done
    pkill -f "socket=tcp:127.0.0.1:$BK_FCGI_PORT" 2>/dev/null
    wait 2>/dev/null
}
