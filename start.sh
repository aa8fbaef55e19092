#!/usr/bin/env bash
# Makes sure PostgreSQL runs with the role, database and schema, builds, and serves src/ on http://127.0.0.1:8080/
# (nginx-light in front of mono-fastcgi-server4) until Ctrl-C or TERM. FRESH=1 empties the database first.
set -eu
cd "$(dirname "$0")"
service postgresql start >/dev/null
su postgres -c "psql -qtc \"select 1 from pg_roles where rolname='evretix'\"" | grep -q 1 ||
  su postgres -c "psql -qc \"create role evretix login password 'evretix'\""
su postgres -c "psql -qtc \"select 1 from pg_database where datname='evretix'\"" | grep -q 1 ||
  su postgres -c "createdb -O evretix evretix"
export PGPASSWORD=evretix
db() { psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U evretix evretix "$@"; }
[ -z "${FRESH:-}" ] || db -c "drop schema public cascade; create schema public;" 2>/dev/null
db -f db/schema.sql
dotnet build EvreTix -nologo -v q
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  server {
    listen 127.0.0.1:8080;
    root $PWD/src;
    location / { fastcgi_pass 127.0.0.1:9000; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 &
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"; exit 0' INT TERM
echo "Serving http://127.0.0.1:8080/5/DaltaFen/User/Payment.aspx"
wait
