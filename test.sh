#!/usr/bin/env bash
# Builds and runs the tests on the database norbedex_test (made if missing; each test lays its tables anew),
# then starts the app and runs the page check of tests/pagecheck.sh on it.
set -e
cd "$(dirname "$0")"
./db.sh norbedex_test
dotnet test tests
trap './start.sh stop' EXIT
./start.sh
tests/pagecheck.sh
