#!/usr/bin/env bash
# Builds the solution and runs the tests, with the stand-ins the tests need started on their own
# ports (SQL Server 14331, Telegram Bot API 18082, SMTP sink 2526) and windows under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}"
fi

dotnet build ReportService.sln -nologo -v q

export STANDIN_LOGS; STANDIN_LOGS=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
sql=stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll
dotnet $sql --data "$STANDIN_LOGS/sql" -d ReportServiceTests -i setup/SystemOptions.sql >/dev/null
dotnet $sql --port 14331 --data "$STANDIN_LOGS/sql" > "$STANDIN_LOGS/sql.log" 2>&1 &
dotnet stubs/TelegramBotApi/bin/Debug/net10.0/TelegramBotApi.dll 18082 > "$STANDIN_LOGS/telegram.log" 2>&1 &
python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:2526 > "$STANDIN_LOGS/smtp.log" 2>&1 &
for port in 14331 18082 2526; do
  for _ in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done

export MONO_IOMAP=all
xvfb-run -a dotnet test tests/ReportService.Tests --no-build -nologo "$@"
