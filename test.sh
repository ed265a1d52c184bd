#!/bin/bash
# Builds the whole solution and runs the xunit tests under Mono (windows under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v q -clp:ErrorsOnly
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
setsid xvfb-run -a mono "$runner" tests/bin/Debug/net48/tests.dll -noshadow -noappdomain > "$log" 2>&1 &
pid=$!
# The licence test leaves a thread stalled in a static constructor, and Mono does not end a
# process that has one: the runner is stopped once it has printed its summary.
for _ in $(seq 1 900); do
  grep -q "Total:" "$log" && break
  kill -0 "$pid" 2>/dev/null || break
  sleep 1
done
sleep 1
kill -TERM -- "-$pid" 2>/dev/null || true
wait "$pid" 2>/dev/null || true
cat "$log"
summary=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log")
rm -f "$log"
[ -n "$summary" ] || { echo "no test summary"; exit 1; }
read -r total errors failed skipped <<< "$summary"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
[ "$((errors + failed))" -eq 0 ] && [ "$total" -gt 0 ]
