#!/usr/bin/env bash
# Starts the stand-in SQL Server (fresh database from src/Database), the stand-in for the outside
# servers, and the application on http://127.0.0.1:5000. Ctrl+C stops all three.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build WebApplication1.sln -v q -nologo
db="$(mktemp -d)/hospital.db"
dotnet run --no-build --project stubs/SqlServer -- --port 14330 --schema src/Database/schema.sql --seed src/Database/seed.sql --db "$db" &
sleep 3
dotnet run --no-build --project stubs/Abdm -- --port 14331 \
  --connection "Server=127.0.0.1,14330;Database=hospital;User Id=sa;Password=standin;Encrypt=False;TrustServerCertificate=True" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
cd src
dotnet run --no-build -- --urls http://127.0.0.1:5000
