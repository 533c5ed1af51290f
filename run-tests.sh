#!/usr/bin/env bash
# Builds the whole solution, starts the SQL Server stand-in (stubs/SqlServer) on a free loopback
# port, runs every test under Mono with Xvfb, and prints "N passed, N failed". Exits non-zero on a build failure or a failed test.
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BackEnd.sln -nologo -v q || exit 1

work=$(mktemp -d)
pids=""
cleanup() { [ -n "$pids" ] && kill $pids 2>/dev/null; rm -rf "$work"; }
trap cleanup EXIT
free_port() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }

# SQL Server stand-in, seeded with the sample database.
export BACKEND_SQL_PORT=$(free_port)
export BACKEND_SQL_SERVER=127.0.0.1,$BACKEND_SQL_PORT
python3 stubs/SqlServer/sqlserver.py --port "$BACKEND_SQL_PORT" --data "$work/sql" --seed stubs/SqlServer/seed.sql --ready-file "$work/sql.ready" > "$work/sql.log" 2>&1 &
pids="$pids $!"
for i in $(seq 1 100); do [ -f "$work/sql.ready" ] && break; sleep 0.2; done

runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -xml "$work/results.xml"
rc=$?
python3 - "$work/results.xml" <<'PY' || rc=1
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().findall("assembly")
except Exception:
    print("0 passed, 1 failed")
    sys.exit(1)
passed = sum(int(x.get("passed", 0)) for x in a)
failed = sum(int(x.get("failed", 0)) + int(x.get("errors", 0)) for x in a)
skipped = sum(int(x.get("skipped", 0)) for x in a)
print("%d passed, %d failed" % (passed, failed) + (", %d skipped" % skipped if skipped else ""))
sys.exit(1 if failed or not passed else 0)
PY
exit $rc
