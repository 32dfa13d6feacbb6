#!/usr/bin/env bash
# Builds every project and runs the xunit tests under Mono; prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build All.sln -nologo -v q -clp:ErrorsOnly
runner=$(dotnet msbuild tests/Tests.csproj -nologo -getProperty:XunitConsole)
# Windows Forms needs an X display: without one the whole run gets its own Xvfb.
xvfb=
[ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null && xvfb="xvfb-run -a"
set +e
$xvfb mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow | tee /tmp/xunit-$$.log
status=${PIPESTATUS[0]}
set -e
total=$(grep -oE 'Total: [0-9]+' /tmp/xunit-$$.log | tail -1 | grep -oE '[0-9]+' || echo 0)
failed=$(grep -oE 'Failed: [0-9]+' /tmp/xunit-$$.log | tail -1 | grep -oE '[0-9]+' || echo 0)
errors=$(grep -oE 'Errors: [0-9]+' /tmp/xunit-$$.log | tail -1 | grep -oE '[0-9]+' || echo 0)
skipped=$(grep -oE 'Skipped: [0-9]+' /tmp/xunit-$$.log | tail -1 | grep -oE '[0-9]+' || echo 0)
rm -f /tmp/xunit-$$.log
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
