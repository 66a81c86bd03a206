#!/usr/bin/env bash
# Starts the program: builds it, starts MariaDB on its own data folder (.run/mariadb) with
# Database/ loaded, the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433, and serves Site/
# on http://127.0.0.1:8080 (nginx in front of fastcgi-mono-server4). scripts/stop.sh stops it all.
set -euo pipefail
cd "$(dirname "$0")/.."
top=$(pwd)
run="$top/.run"
bash scripts/install.sh
dotnet build WFlow.sln -nologo -v quiet
bash scripts/stop.sh
mkdir -p "$run" /tmp/portal-inscricoes-mail Site/Upload/Reports

sock="$run/mysqld.sock"
if [ ! -d "$run/mariadb" ]; then
  mariadb-install-db --user=root --datadir="$run/mariadb" --auth-root-authentication-method=socket >"$run/mariadb-install.log"
fi
setsid nohup mariadbd --no-defaults --user=root --datadir="$run/mariadb" --socket="$sock" --skip-networking \
  --lower_case_table_names=1 --character-set-server=utf8mb4 >"$run/mariadb.log" 2>&1 &
echo $! >"$run/mariadb.pid"
for i in $(seq 1 60); do mariadb --socket="$sock" -e "SELECT 1" >/dev/null 2>&1 && break; sleep 0.5; done
for f in Database/*.sql; do mariadb --socket="$sock" <"$f"; done
mariadb --socket="$sock" -e "DROP USER IF EXISTS ''@'localhost'; CREATE USER IF NOT EXISTS 'portal'@'localhost' IDENTIFIED BY 'portal'; GRANT ALL ON inscricoes.* TO 'portal'@'localhost';"

MARIADB_SOCKET="$sock" setsid nohup dotnet stubs/SqlServer/bin/Debug/SqlServer.dll 1433 >"$run/sqlserver.log" 2>&1 &
echo $! >"$run/sqlserver.pid"
for i in $(seq 1 60); do (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.5; done

export MONO_IOMAP=all
setsid nohup fastcgi-mono-server4 /applications=/:"$top/Site" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
sed -e "s#@SITE@#$top/Site#g" -e "s#@RUN@#$run#g" scripts/nginx.conf >"$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run"

for i in $(seq 1 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/Registo.aspx || true)
  [ "$code" != "000" ] && [ "$code" != "502" ] && break
  sleep 1
done
echo "Portal Inscrições: http://127.0.0.1:8080/"
