#!/usr/bin/env bash
# Builds Jalvatia.sln and runs the xunit tests under mono.
# Its last line is "N passed, N failed"; it exits non-zero when the build or a test fails.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Jalvatia.sln -c Release -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48*/xunit.console.exe 2>/dev/null | head -n 1)
[ -n "$runner" ] || runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net4*/xunit.console.exe | tail -n 1)
result=$(mktemp)
tests_dll=tests/Jalvatia.Tests/bin/Release/Jalvatia.Tests.dll
[ -z "${JV_OUT:-}" ] || tests_dll=$JV_OUT/bin/Jalvatia.Tests/Release/Jalvatia.Tests.dll
xvfb-run -a mono "$runner" "$tests_dll" -noshadow -xml "$result" "$@"
rc=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
except Exception:
    print("0 passed, 1 failed")
PY
exit $rc
