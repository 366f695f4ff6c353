#!/bin/sh
# Builds the WMCore stand-in (stubs/WMCore) and the example, starts the stand-in in the
# background, runs the example against it and stops the stand-in.
#   002_Calvalin/Example/run.sh [PIN [APN [NUMBER [TEXT]]]]
# The stand-in's SIM gets the PIN, and the NUMBER as its own number, so the text comes back.
# Both use a registry of their own (no Port value, so the default port 16709); ARTIFACTS sets the
# build folder.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
out=${ARTIFACTS:-${TMPDIR:-/tmp}/calvalin-example}
pin=${1:-1234}
apn=${2:-internet.example}
number=${3:-+46700000001}
text=${4:-Hello from the example}

dotnet build "$root/stubs/WMCore/WMCore.csproj" --artifacts-path "$out" -nologo -v q
dotnet build "$here/Example.csproj" --artifacts-path "$out" -nologo -v q

export MONO_REGISTRY_PATH="$out/registry"
mono "$out/bin/WMCore/debug/WMCore.exe" "pin=$pin" "msisdn=$number" > "$out/wmcore.log" 2>&1 &
stub=$!
trap 'kill $stub 2>/dev/null' EXIT
for i in $(seq 50); do
    grep -q listening "$out/wmcore.log" && break
    kill -0 $stub 2>/dev/null || { cat "$out/wmcore.log"; exit 1; }
    sleep 0.2
done
cat "$out/wmcore.log"
mono "$out/bin/Example/debug/Example.exe" "$pin" "$apn" "$number" "$text"
