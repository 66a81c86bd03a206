#!/usr/bin/env bash
# Builds every assembly, starts the program (scripts/start.sh) and runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
trap 'bash scripts/stop.sh' EXIT
bash scripts/start.sh
cp tests/Site/*.aspx Site/
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$runner" tests/bin/Tests.dll -noshadow | tee /tmp/xunit.out
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit.out |
  awk '{ t += $1; e += $2; f += $3; s += $4 } END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }'
exit $rc
