#!/usr/bin/env bash
# Builds the Windows DLL stand-ins into stubs/win32/build and writes the Mono configuration that
# maps the DLL names to them (a copy of /etc/mono/config with dllmaps; the program's own files
# carry no stand-in wiring). Needs gcc, libx11-dev and libxfixes-dev.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out="$here/build"
mkdir -p "$out"
cc() { gcc -shared -fPIC -O2 -Wall -o "$out/$1" "${@:2}"; }
cc libkernel32.so "$here/kernel32.c"
cc libhid.so "$here/hid.c" -L"$out" -lkernel32 -Wl,-rpath,"$out"
cc libsetupapi.so "$here/setupapi.c"
cc libuser32.so "$here/user32.c" -lX11 -lXfixes -lpthread
cc libole32.so "$here/ole32.c"
cc libshell32.so "$here/shell32.c"
ln -sf libuser32.so "$out/libUser32.so"
python3 - "$out" <<'PY'
import re, sys
out = sys.argv[1]
config = open('/etc/mono/config').read()
config = re.sub(r'\s*<dllmap dll="i:kernel32.dll">.*?</dllmap>', '', config, flags=re.S)
maps = ''.join(f'\t<dllmap dll="i:{dll}" target="{out}/lib{lib}.so"/>\n' for dll, lib in [
    ('kernel32.dll', 'kernel32'), ('user32.dll', 'user32'), ('user32', 'user32'), ('hid.dll', 'hid'),
    ('setupapi.dll', 'setupapi'), ('ole32.dll', 'ole32'), ('shell32.dll', 'shell32')])
open(f'{out}/mono-config', 'w').write(config.replace('</configuration>', maps + '</configuration>'))
PY
