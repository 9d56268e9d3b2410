# Sourced by the test and start scripts: builds the Windows DLL stand-ins (stubs/win32) and points
# Mono and the device stand-in at them and at a fresh run folder for the COM ports, the USB
# devices, the hot-plug FIFO and the registry's serial device map; puts the Windows shell's
# stand-ins (stubs/shell) first on the PATH, and gives Mono's Windows Forms the visual styles the
# program draws with (ProgressBarRenderer), through GTK+ 2.
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
bash "$stubs/win32/build.sh"
run=$(mktemp -d /tmp/pelrolia-run.XXXXXX)
export MONO_CONFIG="$stubs/win32/build/mono-config"
export LD_LIBRARY_PATH="$stubs/win32/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export WIN32STUB_COMDIR="$run/com" WIN32STUB_HIDDIR="$run/hid" WIN32STUB_NOTIFY="$run/notify"
export MONO_REGISTRY_PATH="$run/registry"
export PATH="$stubs/shell:$PATH" MONO_VISUAL_STYLES=gtkplus
mkdir -p "$WIN32STUB_COMDIR" "$WIN32STUB_HIDDIR" "$MONO_REGISTRY_PATH"
mkfifo "$WIN32STUB_NOTIFY"
