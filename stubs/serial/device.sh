#!/usr/bin/env bash
# Stand-in for the ICD005 serial device. Debian's socat joins two pseudo-terminals: /dev/ttyUSB9, the
# port the ICD005Client plug-in opens (SerialPort.GetPortNames lists it, so the COM Port list offers
# it), and /tmp/ttyDEV9, the device end (read it for what the plug-in sends, write to it what the
# device says). Mono cannot open a pty as a serial port by itself, so ptymodem.c is built into
# bin/serial/ and the command given is run with it in LD_PRELOAD while socat runs; socat stops after.
# Usage: stubs/serial/device.sh COMMAND [ARGS...]
root=$(cd "$(dirname "$0")/../.." && pwd)
lib=$root/bin/serial/ptymodem.so
mkdir -p "$root/bin/serial"
gcc -shared -fPIC -o "$lib" "$root/stubs/serial/ptymodem.c" -ldl || exit 1

socat pty,raw,echo=0,link=/dev/ttyUSB9 pty,raw,echo=0,link=/tmp/ttyDEV9 &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null; wait $socat_pid' EXIT
for _ in $(seq 50); do
    [ -e /dev/ttyUSB9 ] && [ -e /tmp/ttyDEV9 ] && break
    sleep 0.1
done

LD_PRELOAD=$lib${LD_PRELOAD:+:$LD_PRELOAD} "$@"
