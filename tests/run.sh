#!/usr/bin/env bash
# Builds and runs every test on this machine: installs what is missing with apt-get, starts PostgreSQL,
# creates the role and the database from Logic/Database/schema.sql, then runs dotnet test.
set -euo pipefail
cd "$(dirname "$0")/.."

missing=()
for pkg in postgresql libgdiplus python3-pyftpdlib poppler-utils libreoffice-calc-nogui; do
  dpkg -s "$pkg" >/dev/null 2>&1 || missing+=("$pkg")
done
if [ ${#missing[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq "${missing[@]}" >/dev/null
fi

version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
pg_ctlcluster "$version" main start 2>/dev/null || true
until su postgres -c "pg_isready -q"; do sleep 1; done

su postgres -c "psql -q -d postgres -v ON_ERROR_STOP=1" <<SQL
DO \$\$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'bratavan') THEN
    CREATE ROLE bratavan LOGIN PASSWORD 'bratavan';
  END IF;
END \$\$;
DROP DATABASE IF EXISTS bratavan;
CREATE DATABASE bratavan OWNER bratavan;
SQL
PGPASSWORD=bratavan psql -q -v ON_ERROR_STOP=1 -h localhost -U bratavan -d bratavan -f Logic/Database/schema.sql >/dev/null

dotnet test tests/BrataVan.Tests/BrataVan.Tests.csproj "$@"
