#!/usr/bin/env bash
# Builds the product, starts a private MariaDB with the schema and seed, runs the NUnit tests under Mono.
source "$(dirname "${BASH_SOURCE[0]}")/common.sh"
install_packages
build
start_db
trap stop_db EXIT
load_db
NUNIT="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/nunit.consolerunner/3.16.3/tools/nunit3-console.exe"
RESULT="$RUN/TestResult.xml"
rm -f "$RESULT"
set +e
SELNOTEC_CONNECTION_STRING="$(connection_string)" mono "$NUNIT" "$ROOT/tests/bin/Selnotec.Tests.dll" --noheader --result="$RESULT" --work="$RUN"
code=$?
set -e
if [ ! -f "$RESULT" ]; then
	echo "0 passed, 1 failed"
	exit 1
fi
passed=$(grep -o -m1 '<test-run[^>]*' "$RESULT" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(grep -o -m1 '<test-run[^>]*' "$RESULT" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
echo "$passed passed, $failed failed"
[ "$code" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
