#!/bin/sh
# Builds the update stand-ins into OUTDIR with Mono's C# compiler: QUpdate.exe (the vendor's
# progress window) and, in OUTDIR/UpdateServer/, what the vendor's server would serve to the MK95:
# MK95_FwUpdate.zip (FwUpdate.exe), MK95_AP.zip (Setup.exe), both the Flasher.cs stand-in, and an
# update list with a newer firmware for server.sh on its default port.
set -e
[ $# -eq 1 ] || { echo "usage: $0 OUTDIR" >&2; exit 2; }
SRC=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1/UpdateServer"
OUT=$(cd "$1" && pwd)
SERVED="$OUT/UpdateServer"
if [ ! "$OUT/QUpdate.exe" -nt "$SRC/QUpdate.cs" ]; then
    mcs -nologo -target:winexe -r:System.Windows.Forms.dll -r:System.Drawing.dll -out:"$OUT/QUpdate.exe" "$SRC/QUpdate.cs"
    chmod +x "$OUT/QUpdate.exe"   # found on PATH as well as in the working directory
fi
if [ ! "$SERVED/MK95_AP.zip" -nt "$SRC/Flasher.cs" ]; then
    TMP=$(mktemp -d)
    mcs -nologo -out:"$TMP/FwUpdate.exe" "$SRC/Flasher.cs"
    cp "$TMP/FwUpdate.exe" "$TMP/Setup.exe"
    (cd "$TMP" && python3 -m zipfile -c "$SERVED/MK95_FwUpdate.zip" FwUpdate.exe && python3 -m zipfile -c "$SERVED/MK95_AP.zip" Setup.exe)
    rm -r "$TMP"
fi
[ -f "$SERVED/list.csv" ] || printf 'MK95,2,http://127.0.0.1:8765/MK95_FwUpdate.zip,1.0.0,http://127.0.0.1:8765/MK95_AP.zip\n' >"$SERVED/list.csv"
