#!/bin/sh
# Builds the Linux stand-ins for the Windows DLLs the program P/Invokes (user32, kernel32, winmm and
# the vendor's HidDevice.dll) into OUTDIR: libuser32.so libkernel32.so libwinmm.so libHidDevice.so,
# the program explorer.exe that stands in for the shell the logo starts, and, with Mono's C#
# compiler, System.Management.dll, the stand-in for WMI.
# Quiet on success, non-zero exit on a compile error; a library is rebuilt only when it is missing
# or older than its source or this script.
set -e
[ $# -eq 1 ] || { echo "usage: $0 OUTDIR" >&2; exit 2; }
SRC=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
OUT=$(cd "$1" && pwd)
CC=${CC:-gcc}
FLAGS="-shared -fPIC -O2 -Wall -Wl,-z,nodelete"   # nodelete: Mono unloads P/Invoke libraries at exit while their threads may still run

build() {   # build LIB SOURCE [extra gcc args...]
    lib=$1; src=$2; shift 2
    if [ -f "$OUT/$lib" ] && [ "$OUT/$lib" -nt "$SRC/$src" ] && [ "$OUT/$lib" -nt "$SRC/build.sh" ] \
       && [ "$OUT/$lib" -nt "$SRC/exiting.h" ]; then
        return 0
    fi
    $CC $FLAGS -o "$OUT/$lib.tmp" "$SRC/$src" "$@"
    mv -f "$OUT/$lib.tmp" "$OUT/$lib"
}

build libuser32.so   user32.c   -Wl,-soname,libuser32.so -lX11 -lpthread
build libkernel32.so kernel32.c -lpthread
build libwinmm.so    winmm.c    -lpthread -ldl
# HidDevice posts its notifications through the user32 stand-in that sits in the same folder.
build libHidDevice.so HidDevice.c -L"$OUT" -luser32 -Wl,-rpath,'$ORIGIN' -lpthread -ldl
# The logo's browser (explorer.c) is a program, not a library.
FLAGS="-O2 -Wall"
build explorer.exe explorer.c
# WMI (Management.cs) is a managed library, which Mono finds next to the exe before its own.
if [ ! "$OUT/System.Management.dll" -nt "$SRC/Management.cs" ]; then
    mcs -nologo -target:library -out:"$OUT/System.Management.dll" "$SRC/Management.cs"
fi
