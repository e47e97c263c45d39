#!/usr/bin/env bash
# Builds and starts one of the programs here, under Mono, with the stand-ins of stubs/:
#   ./run.sh FendeLia | ./run.sh TEntradaSalida
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
case "${1:-}" in
  FendeLia) project="$root/001_FendeLia/src/FendeLia.csproj" ;;
  TEntradaSalida) project="$root/002_TEntradaSalida/src/TEntradaSalida/TEntradaSalida.csproj" ;;
  *) echo "usage: $0 FendeLia|TEntradaSalida" >&2; exit 2 ;;
esac
out="$(dirname "$project")/bin/Debug/net48"
# The stand-in's config (SQL Server stand-in, company and terminal) becomes the exe's config.
dotnet build "$project" -v q -nologo >&2
dotnet build "$root/stubs/SqlServerStandIn/SqlServerStandIn.csproj" -v q -nologo -o "$out" >&2
cp "$root/stubs/SqlServerStandIn/standin.config" "$out/$1.exe.config"
gcc -shared -fPIC -o "$out/libuser32.dll.so" "$root/stubs/user32/user32.c"
if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  pgrep -f "Xvfb :99" >/dev/null || { Xvfb :99 -screen 0 1400x900x24 >/dev/null 2>&1 & sleep 1; }
fi
cd "$out"
exec mono "$1.exe"
