#!/usr/bin/env bash
# Starts PelroLia under Mono with the stand-ins, inside the project's network namespace: builds
# everything, the Windows DLL stand-ins included, starts the device stand-in with the sample
# devices (two ENIP2M on Ethernet at 10.77.0.10 and .11, and a blank one without a serial number
# at .13, password "enip"; a PMU31A at 10.77.0.12, password "pmu"; ENMV-1W on USB, FDD on COM3)
# and the firmware server stand-in on 127.0.0.1:8000 (the settings' default server), then the
# program; under Xvfb when there is no display. Closing the window ends it all; so does Ctrl+C.
# Needs root.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
if [ -z "${PELROLIA_IN_NETNS:-}" ]; then
  dotnet build src -c Release -nologo -v q -clp:ErrorsOnly
  dotnet build stubs/device -c Release -nologo -v q -clp:ErrorsOnly
  dotnet build stubs/firmware-server -c Release -nologo -v q -clp:ErrorsOnly
  source stubs/env.sh
  trap 'rm -rf "$run"' EXIT
  PELROLIA_IN_NETNS=1 bash stubs/netns.sh bash "$0" "$@"
  exit
fi
dotnet stubs/device/bin/Release/net10.0/device-standin.dll --state "$(dirname "$WIN32STUB_HIDDIR")/devices" \
  --device "name=enip2m,id=0x32F2E202,serial=1001,mac=02:00:00:00:01:01,ip=10.77.0.10,mask=255.255.255.0,gw=10.77.0.1,password=enip,size=512,protect=64" \
  --device "name=enip2m-2,id=0x32F2E202,serial=1002,mac=02:00:00:00:01:04,ip=10.77.0.11,mask=255.255.255.0,gw=10.77.0.1,password=enip,size=512,protect=64" \
  --device "name=blank,id=0x32F2E202,serial=0,mac=02:00:00:00:01:06,ip=10.77.0.13,mask=255.255.255.0,gw=10.77.0.1,password=enip,size=512,protect=64" \
  --device "name=pmu31a,id=0xE427E31A,serial=4001,mac=02:00:00:00:01:05,ip=10.77.0.12,mask=255.255.255.0,gw=10.77.0.1,password=pmu,size=512,protect=64" \
  --device "name=enmv1w,id=0xF205E101,serial=2001,mac=02:00:00:00:01:02,links=usb,pid=0xE101,size=512,protect=64" \
  --device "name=fdd,id=0x40500001,serial=3001,mac=02:00:00:00:01:03,links=com,com=3,size=512,protect=64" > /dev/null &
dotnet stubs/firmware-server/bin/Release/net10.0/firmware-server.dll stubs/firmware-server/firmware > /dev/null &
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
sleep 2
export MONO_IOMAP=all
exe="$root/src/bin/Release/net48/PelroLia.exe"
if [ -n "${DISPLAY:-}" ]; then
  mono "$exe" "$@"
else
  xvfb-run -a mono "$exe" "$@"
fi
# A language change restarts the program in a new process; the stand-ins stay while it runs.
while pgrep -f "$exe" > /dev/null; do sleep 1; done
