#!/usr/bin/env bash
# Builds BackEnd.sln and runs every test under Mono with a virtual display; the last line reads
# "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build BackEnd.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
# The display's socket may appear a moment after xvfb-run starts the command: wait for it first.
# -noreset: Xvfb resets when its last client leaves, and a connection made during the reset fails.
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" bash -c 'for i in $(seq 100); do [ -e "/tmp/.X11-unix/X${DISPLAY#:}" ] && break; sleep 0.1; done; exec mono "$@"' \
	wait "$runner" tests/bin/Debug/net48/Tests.dll -noappdomain 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
rm -f "$log"
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
if [ -z "$summary" ]; then
	echo "0 passed, 1 failed"
	exit 1
fi
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ]
