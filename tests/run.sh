#!/usr/bin/env bash
# Builds and runs the tests. PostgreSQL stands in for SQL Server (through the SqlClient stand-in) and for
# Oracle (through ODBC and psqlODBC): this installs them from Debian's packages where missing, starts
# PostgreSQL on loopback and gives the tests a role with a password and a database.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! dpkg -s postgresql unixodbc odbc-postgresql >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql unixodbc odbc-postgresql
fi

version=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_lsclusters -h | grep -q "^$version main .* online" || pg_ctlcluster "$version" main start

(cd / && runuser -u postgres -- psql -q -v ON_ERROR_STOP=1) <<'SQL'
SELECT 'CREATE ROLE connector LOGIN PASSWORD ''connector''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'connector')\gexec
SELECT 'CREATE DATABASE connector_test OWNER connector' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'connector_test')\gexec
SQL

dotnet test tests/SQLDatabaseConnector.Tests
