#!/usr/bin/env bash
# Builds and opens the window with its stand-ins and the sample data of stubs/sample: the SQL Server
# stand-in on port 51433 and the back-end server (python3 -m http.server) on 58080. What a run
# writes (configuration, journal, registered task, event log) lands in run/. Needs root: the data
# folder lies beside /usr/share, Mono's common application data.
set -eu
cd "$(dirname "$0")"
dotnet build src/BackEnd.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
run=$PWD/run
mkdir -p "$run/tasks" "$run/eventlog" /usr/share_270501692
export XDG_CONFIG_HOME=$run/config TASKSCHEDULER_DIR=$run/tasks MONO_EVENTLOG_TYPE=local:$run/eventlog
cp stubs/sample/config.xml "${XDG_CONFIG_HOME}_270501038"
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 51433 stubs/sample/data.json "$run/journal.txt" &
python3 -m http.server 58080 --bind 127.0.0.1 --directory stubs/sample/web >/dev/null 2>&1 &
trap 'kill $(jobs -p)' EXIT
if [ -n "${DISPLAY:-}" ]; then
    mono src/bin/Debug/net48/BackEnd.exe
else
    xvfb-run -a mono src/bin/Debug/net48/BackEnd.exe
fi
