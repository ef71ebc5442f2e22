#!/usr/bin/env bash
# Builds the ID-card reader stand-ins into stubs/IdCardReaders/bin/Lib/<reader>/, the layout of the Lib\ folder they
# stand in for; the tests copy them beside TicketClient.exe, whose TicketClient.exe.config maps the DLLs to them.
set -e
cd "$(dirname "$0")"
out=bin/Lib
mkdir -p $out/CVR100 $out/IDR210 $out/IDRA16D
cc() { gcc -shared -fPIC -O2 -Wall -Wno-unused-function "$@"; }
cc -o $out/CVR100/libTermb.so Termb.c
cc -o $out/IDR210/libSdtapi.so Sdtapi.c
cc -o $out/IDRA16D/libSynIDCardAPI.so SynIDCardAPI.c
