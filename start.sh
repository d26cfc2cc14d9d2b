#!/usr/bin/env bash
# Starts the spreadsheet service stand-in over its sample data, then the app; type the commands.
set -e
cd "$(dirname "$0")"
dotnet build example -v q -nologo >/dev/null
dotnet build stubs/SheetService -v q -nologo >/dev/null
dotnet run --no-build --project stubs/SheetService -- 8087 &
service=$!
trap 'kill $service 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8087) 2>/dev/null; do sleep 0.2; done
dotnet run --no-build --project example -- http://127.0.0.1:8087/
