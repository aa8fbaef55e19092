#!/usr/bin/env bash
# Builds, starts the site as start.sh does on a fresh schema, runs the xunit tests in tests/ against it,
# stops the site, and exits with the tests' status.
set -u
cd "$(dirname "$0")"
FRESH=1 ./start.sh &
site=$!
for i in $(seq 120); do
  curl -sf -o /dev/null http://127.0.0.1:8080/5/DaltaFen/User/Login.aspx && break
  sleep 1
done
dotnet test tests
status=$?
kill -TERM $site
wait $site
exit $status
