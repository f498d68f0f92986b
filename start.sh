#!/bin/bash
# Run as root: installs what is missing, sets up the database, builds and serves the site on
# http://127.0.0.1:$PORT (8080 unless set) until stopped. "./start.sh test" serves it in the
# background, runs the tests against it and stops it.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9080}
need="mono-devel mono-fastcgi-server4 nginx-light libmono-microsoft-web-infrastructure1.0-cil"
dpkg -s $need >/dev/null 2>&1 || { apt-get update -q; DEBIAN_FRONTEND=noninteractive apt-get install -yq $need; }

service postgresql start
sql() { runuser -u postgres -- psql -tAc "$1"; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'transport'")" ] || sql "CREATE ROLE transport LOGIN PASSWORD 'transport'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'transport'")" ] || sql "CREATE DATABASE transport OWNER transport"
export PGPASSWORD=transport
psql -qh 127.0.0.1 -U transport -f src/App_Data/schema.sql

(cd src && npm install --no-audit --no-fund && dotnet build)

conf=/tmp/transport-nginx.conf
cat > $conf <<END
pid /tmp/transport-nginx.pid;
events {}
http {
  server {
    listen 127.0.0.1:$PORT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $PWD/src\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
END
nginx -c $conf
trap 'nginx -c $conf -s stop' EXIT
serve="fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:$FCGI_PORT"
[ "$1" = test ] || { $serve; exit; }

$serve & server=$!
timeout 300 bash -c "until curl -sf http://127.0.0.1:$PORT/ >/dev/null; do sleep 1; done"
psql -qh 127.0.0.1 -U transport -c "INSERT INTO admin (\"Name\", \"Password\") SELECT 'testadmin', 'testpass' WHERE NOT EXISTS (SELECT 1 FROM admin WHERE \"Name\" = 'testadmin')"
SITE=http://127.0.0.1:$PORT dotnet test tests && status=0 || status=$?
kill $server
exit $status
