#!/bin/sh
# Builds every part and runs all tests: ./scripts/test.sh
set -e
cd "$(dirname "$0")/.."
./scripts/install.sh
# The database tests run against: PostgreSQL started, with a fresh database.
./scripts/db.sh reset
dotnet build Telnoren.slnx
# One test project at a time: they share the one database.
dotnet test Telnoren.slnx --no-build -m:1
