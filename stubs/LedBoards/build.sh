#!/usr/bin/env bash
# Builds the LED board stand-ins into stubs/LedBoards/bin/Lib/<board>/, the layout of the Lib\ folder they stand
# in for; the tests copy them beside QueuingSystemSDK.dll, whose QueuingSystemSDK.dll.config maps the DLLs to them.
set -e
cd "$(dirname "$0")"
out=bin/Lib
mkdir -p $out/CK16A $out/CK16B $out/QSLED $out/SmartLED $out/TWZH $out/PDC2
cc() { gcc -shared -fPIC -O2 -Wall -Wno-unused-function "$@"; }
cc -DBOARD='"CK16A"' -o $out/CK16A/libdlltpzp.so dlltpzp.c
cc -DBOARD='"CK16B"' -o $out/CK16B/libdlltpzp.so dlltpzp.c
cc -o $out/QSLED/libCommuDll.so CommuDll.c
cc -o $out/SmartLED/libSmartDll.so SmartDll.c
cc -o $out/TWZH/libEV_SocketUdpDll.so EV_SocketUdpDll.c -l:libgdiplus.so.0
cc -o $out/PDC2/libPD101Ctrl_RZC2.so PD101Ctrl_RZC2.c
