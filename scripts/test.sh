#!/bin/sh
# Builds every part and runs all tests: ./scripts/test.sh
set -e
cd "$(dirname "$0")/.."
./scripts/install.sh
dotnet build Telnoren.slnx
dotnet test Telnoren.slnx --no-build
