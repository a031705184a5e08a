#!/usr/bin/env bash
# Builds and runs the tests on the database norbedex_test (made if missing); each test lays its tables anew.
set -e
cd "$(dirname "$0")"
./db.sh norbedex_test
dotnet test tests
