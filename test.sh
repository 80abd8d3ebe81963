#!/usr/bin/env bash
# Builds and starts the service (start.sh) on $PORT (default 8090), runs all tests, then stops it.
set -euo pipefail
cd "$(dirname "$0")"
export PORT=${PORT:-8090}
export WMS_SERVICE_URL=http://127.0.0.1:$PORT
./start.sh > service.log 2>&1 &
trap 'kill $!' EXIT
for _ in $(seq 120); do
    curl -sf -X POST -H 'Content-Type: application/json' -d '{}' "$WMS_SERVICE_URL/api/PricePrint/QueryBasecodeTypes" > /dev/null && break
    sleep 1
done
dotnet test Backend.slnx --no-build
