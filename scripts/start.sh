#!/usr/bin/env bash
# Starts the program. For now it builds every assembly into Site/bin/.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/install.sh
dotnet build WFlow.sln -nologo -v quiet
echo "Built into Site/bin/"
