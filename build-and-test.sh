#!/usr/bin/env bash
# Builds everything (the program, the cam library and its example, the stand-ins) and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-devel)
command -v arm-none-eabi-gcc >/dev/null || need+=(gcc-arm-none-eabi binutils-arm-none-eabi libnewlib-arm-none-eabi)
command -v gcc >/dev/null || need+=(gcc)
[ -e /usr/lib/cups/backend/cups-pdf ] || need+=(cups printer-driver-cups-pdf)
if [ ${#need[@]} -gt 0 ]; then apt-get update && apt-get install -y "${need[@]}"; fi
sh stubs/PLCRuntime/build.sh
# The print tests lay pages out on a real printer's settings: a local PDF printer.
pgrep -x cupsd >/dev/null || { cupsd; sleep 2; }
lpstat -d 2>/dev/null | grep -q PDF || { lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd && lpadmin -d PDF; }
dotnet build tests/SolmeLin.Tests -nologo -v q
dotnet build Draverio.DALVATO/example -nologo -v q
gcc -shared -fPIC -o SolmeLin/bin/Debug/net48/libsimu.so stubs/SimuEngine/simu.c
cp SolmeLin/bin/Debug/net48/libsimu.so tests/SolmeLin.Tests/bin/Debug/net48/
gcc -shared -fPIC -o SolmeLin/bin/Debug/net48/libdownT.so stubs/downT/downT.c
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/SolmeLin.Tests/bin/Debug/net48/SolmeLin.Tests.dll
