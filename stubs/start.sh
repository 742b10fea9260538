#!/usr/bin/env bash
# Starts ObriZo or Drabetra (the first argument) with its device stand-in on the other end of a
# socat pseudo-terminal pair: bootloader.py for ObriZo, ecu.py for Drabetra.
set -e
cd "$(dirname "$0")/.."
case "$1" in ObriZo) stub=bootloader.py ;; Drabetra) stub=ecu.py ;; *) echo "usage: $0 ObriZo|Drabetra"; exit 2 ;; esac
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
dotnet build -v q "src/$1/$1.csproj"
dir=$(mktemp -d)
socat pty,raw,echo=0,link="$dir/app" pty,raw,echo=0,link="$dir/dev" &
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$dir"' EXIT
while [ ! -e "$dir/dev" ] || [ ! -e "$dir/app" ]; do sleep 0.1; done
python3 -u "stubs/$stub" "$dir/dev" &
LD_PRELOAD="$PWD/stubs/ptyshim.so" mono "src/$1/bin/Debug/net48/$1.exe" "$dir/app"
