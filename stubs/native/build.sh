#!/usr/bin/env bash
# Builds the native stand-ins for BCWipe.dll, PrivacyGuard.dll and langfile2.dll (see the top
# comment of each .c file) into stubs/native/out/ (not tracked), laid out as the DllImport paths
# find them from the folder of the assembly that imports them:
#   out/win/    x64 Windows DLLs (x86_64-w64-mingw32-gcc, Debian package gcc-mingw-w64-x86-64;
#               skipped with a message when absent), for a program's folder:
#                 Shared/BCWipe.dll, Shared/langfile2.dll,
#                 BCWipe Privacy Guard/PrivacyGuard.dll + PrivacyGuardConfig.json beside it;
#               006's imports ("..\Shared\BCWipe.dll", the BCWipe GUI) also need Shared/ one
#               folder above the program's folder.
#   out/linux/  ELF libraries for the tests on Linux. .NET there takes "\" in a DllImport name as
#               part of the file name, so the libraries imported by a path with "\" carry that
#               name literally: "Shared\BCWipe.dll", "..\Shared\BCWipe.dll",
#               "BCWipe Privacy Guard\PrivacyGuard.dll" (+ PrivacyGuardConfig.json beside it);
#               005's "Shared/langfile2.dll" is a real subfolder. Copy with `cp -r out/linux/. <dir>`.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="$here/out"
src_bcwipe=("$here/bcwipe.c" "$here/native_util.c")
src_langfile2=("$here/langfile2.c" "$here/native_util.c")
src_privacyguard=("$here/privacyguard.c" "$here/json.c" "$here/native_util.c")

rm -rf "$out"
mkdir -p "$out/linux/Shared"
cc=(${CC:-gcc} -shared -fPIC -O2 -Wall -fvisibility=hidden)
"${cc[@]}" -o "$out/linux/Shared\\BCWipe.dll" "${src_bcwipe[@]}" -ldl
cp "$out/linux/Shared\\BCWipe.dll" "$out/linux/..\\Shared\\BCWipe.dll"
"${cc[@]}" -o "$out/linux/Shared/langfile2.dll" "${src_langfile2[@]}"
"${cc[@]}" -o "$out/linux/BCWipe Privacy Guard\\PrivacyGuard.dll" "${src_privacyguard[@]}"
cp "$here/data/PrivacyGuardConfig.json" "$out/linux/"

if command -v x86_64-w64-mingw32-gcc >/dev/null; then
    mkdir -p "$out/win/Shared" "$out/win/BCWipe Privacy Guard"
    cc=(x86_64-w64-mingw32-gcc -shared -O2 -Wall -static-libgcc)
    "${cc[@]}" -o "$out/win/Shared/BCWipe.dll" "${src_bcwipe[@]}"
    "${cc[@]}" -o "$out/win/Shared/langfile2.dll" "${src_langfile2[@]}"
    "${cc[@]}" -o "$out/win/BCWipe Privacy Guard/PrivacyGuard.dll" "${src_privacyguard[@]}"
    cp "$here/data/PrivacyGuardConfig.json" "$out/win/BCWipe Privacy Guard/"
else
    echo "build.sh: x86_64-w64-mingw32-gcc not found (Debian package gcc-mingw-w64-x86-64): Windows DLLs skipped" >&2
fi
echo "build.sh: native stand-ins built in $out"
