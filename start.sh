#!/bin/bash
# Starts the web application on this machine after the build (dotnet build Comwelnoza.sln):
# PostgreSQL, the SQL Server stand-in, the licence-server stand-in, the database (installed by the
# Setup's own steps when it is not there yet), fastcgi-mono-server4 behind nginx. Prints the URL.
# Stop with ./stop.sh. Settings below can be changed through the environment.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
WWW=$ROOT/002_ComwelnozaClientWeb/src
DATA=${COMWELNOZA_DATA:-/var/lib/comwelnoza}
PORT=${WEB_PORT:-8080}
SQL_PORT=${SQL_PORT:-1433}
LICENSE_PORT=${LICENSE_PORT:-8888}
SA_PWD=${SQL_SA_PASSWORD:-Sa_local_1}
DB_PWD=${DB_PASSWORD:-Db9pm2c_local_1}
export MONO_IOMAP=all
mkdir -p "$DATA"/{Templates,Generated,Logo,Attachments,Backup,run,log}
cp -f "$WWW"/Templates/* "$DATA/Templates/"
RUN=$DATA/run

started() { [ -f "$RUN/$1.pid" ] && kill -0 "$(cat "$RUN/$1.pid")" 2>/dev/null; }
wait_port() { for _ in $(seq 1 60); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 0.5; done; echo "port $1 did not open" >&2; return 1; }

# PostgreSQL and the admin login the Setup's database step uses
pg_ctlcluster "$(ls /etc/postgresql | sort -V | tail -1)" main start 2>/dev/null || true
wait_port 5432
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='sa'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"CREATE ROLE sa SUPERUSER LOGIN PASSWORD '$SA_PWD'\""

# the SQL Server stand-in and the licence-server stand-in
if ! started sqlserver; then
  nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port "$SQL_PORT" --log "$DATA/log/sqlserver.log" > "$DATA/log/sqlserver.out" 2>&1 &
  echo $! > "$RUN/sqlserver.pid"
fi
if ! started license; then
  nohup python3 stubs/LicenseServer/license_server.py "$LICENSE_PORT" > "$DATA/log/license.out" 2>&1 &
  echo $! > "$RUN/license.pid"
fi
wait_port "$SQL_PORT"; wait_port "$LICENSE_PORT"

# the database, installed through the Setup's own steps on a new machine
if ! su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='db9pm2c'\"" | grep -q 1; then
  PATH=$ROOT/stubs/osql:$PATH windir=$ROOT/stubs/IIS/windir IIS_METABASE=$DATA/metabase.xml \
    mono 001_ComwelnozaClientSetup/bin/ComwelnozaClientSetup.exe install 127.0.0.1 "$PORT" "" "$WWW" "$DATA/Attachments" "$DATA" \
    "127.0.0.1,$SQL_PORT" db9pm2c "$DB_PWD" sa "$SA_PWD" "${COMPANY_NAME:-示例加工坊}" "${ADMIN_NAME:-管理员}" "${ADMIN_MOBILE:-13800000000}"
fi

# the site: fastcgi-mono-server4 behind nginx
if ! started fastcgi; then
  nohup fastcgi-mono-server4 /applications=/:"$WWW" /socket=tcp:127.0.0.1:9000 /printlog=false > "$DATA/log/fastcgi.out" 2>&1 &
  echo $! > "$RUN/fastcgi.pid"
fi
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $DATA/log/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $WWW;
    location /Attachments/ { alias $DATA/Attachments/; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
started nginx || nginx -c "$RUN/nginx.conf"
wait_port 9000; wait_port "$PORT"
echo "http://127.0.0.1:$PORT/"
