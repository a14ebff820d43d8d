#!/bin/sh
# Start of BetBot against the exchange stand-in (stubs/ExchangeServer): builds both, points BetBot's
# URL settings (in BetBot.exe.config) at 127.0.0.1:PORT, starts the stand-in there, waits for it to
# answer, then runs BetBot under Xvfb; the stand-in stops when BetBot ends.
# Usage: stubs/ExchangeServer/run-with-betbot.sh [PORT] [RACES_FILE] [MINUTES_FROM_OFF_TO_RESULT]
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
port=${1:-8800}
server=$root/stubs/ExchangeServer/bin/Debug/net48/ExchangeServer.exe
betbot=$root/src/BetBot/bin/Debug/net48/BetBot.exe
dotnet build "$root/stubs/ExchangeServer/ExchangeServer.csproj" -nologo -v q
dotnet build "$root/src/BetBot/BetBot.csproj" -nologo -v q
mono "$server" --configure "$betbot.config" "$port"
mono "$server" "$port" ${2:+"$2"} ${3:+"$3"} &
pid=$!
trap 'kill $pid' EXIT
tries=0
until curl -s -o /dev/null "http://127.0.0.1:$port/rss/aus"; do
  tries=$((tries + 1)); [ $tries -lt 40 ] || exit 1; sleep 0.5
done
cd "$(dirname "$betbot")"
MONO_IOMAP=all xvfb-run -a mono "$betbot"
