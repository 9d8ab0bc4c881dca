#!/usr/bin/env bash
# Starts the Api stand-in on 127.0.0.1 with its seed, then the app on the device stand-in; the Api
# stops when the device ends. Usage: bash stubs/start.sh [DATA_DIR]   (commands: see the README)
set -euo pipefail
cd "$(dirname "$0")/.."
port=${DALREZA_API_PORT:-5080}
dotnet build stubs/Api -nologo -v q >&2
dotnet build stubs/Device -nologo -v q >&2
dotnet stubs/Api/bin/Debug/net10.0/DalreZa.Api.dll --urls "http://127.0.0.1:$port" >&2 &
api=$!
trap 'kill $api 2>/dev/null' EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
DALREZA_API_URL="http://127.0.0.1:$port/api" dotnet stubs/Device/bin/Debug/net10.0/DalreZa.Device.dll --data "${1:-.device-data}"
