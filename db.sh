#!/usr/bin/env bash
# Starts PostgreSQL and makes the database named $1 (default norbedex), owned by the role the
# connection strings use, with the tables of src/schema.sql, where they are missing.
set -e
cd "$(dirname "$0")"
db=${1:-norbedex}
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
[ -n "$(as_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'norbedex'")" ] ||
    as_postgres -c "CREATE ROLE norbedex LOGIN PASSWORD 'norbedex'"
if [ -z "$(as_postgres -c "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
    as_postgres -c "CREATE DATABASE \"$db\" OWNER norbedex"
    PGPASSWORD=norbedex psql -v ON_ERROR_STOP=1 -q -h localhost -U norbedex -d "$db" -f src/schema.sql
fi
