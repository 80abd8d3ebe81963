#!/usr/bin/env bash
# Starts the service on http://127.0.0.1:$PORT (default 8080): builds, loads the schema into the
# stand-in database when that file is not there yet, and runs fastcgi-mono-server4 behind nginx.
# Ctrl-C stops both.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
APP=$PWD/JALVINO.WMS.WebApi
dotnet build Backend.slnx
cp stubs/SqlServerStandIn/bin/Debug/net48/SqlServerStandIn.exe "$APP/bin/"
mkdir -p "$APP/App_Data" "$APP/ExportFiles" "$APP/Tools/wkhtmltopdf"
cp stubs/wkhtmltopdf.exe "$APP/Tools/wkhtmltopdf/"
[ -f "$APP/App_Data/wms.db" ] || mono "$APP/bin/SqlServerStandIn.exe" "$APP/App_Data/wms.db" JALVINO.WMS.Application/Sql
RUN=$(mktemp -d)
sed "s|@RUN@|$RUN|g; s|@PORT@|$PORT|; s|@FCGI_PORT@|$FCGI_PORT|; s|@APP@|$APP|" stubs/nginx.conf > "$RUN/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap exit INT TERM
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$APP" /socket=tcp:127.0.0.1:"$FCGI_PORT" &
nginx -c "$RUN/nginx.conf" &
echo "Serving http://127.0.0.1:$PORT/api/PricePrint/{action}"
wait
