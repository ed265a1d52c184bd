#!/bin/bash
# Builds the whole solution and runs the xunit tests under Mono (windows under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v q -clp:ErrorsOnly
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/net48/tests.dll -noshadow | tee /tmp/xunit-$$.log || status=$?
# The summary line in the plain form: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit-$$.log |
  awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
rm -f /tmp/xunit-$$.log
exit $status
