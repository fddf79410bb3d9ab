#!/bin/bash
# Installs what is missing (Debian's mono-devel, xvfb, ffmpeg and sox; gcc and the libraries the
# native sound stand-ins build on; npm for the html5 pages' JavaScript libraries; CUPS and its PDF
# printer for the page setup of PDF output; the NuGet packages), starts CUPS,
# builds every project of Mimic.slnx and runs every test under Mono. Run as root from the checkout.
set -e
cd "$(dirname "$0")"
PACKAGES="mono-devel xvfb xauth ffmpeg sox hunspell-en-us fontconfig fonts-dejavu-core gcc libc6-dev libsoxr0 libmp3lame0 libmpg123-0 cups-daemon cups-client printer-driver-cups-pdf"
command -v npm >/dev/null || PACKAGES="$PACKAGES npm"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
	apt-get update -q
	DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PACKAGES
fi
# The PDF and XPS compilers read the page setup of the default printer (System.Drawing.Printing):
# CUPS with its PDF printer.
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for i in 1 2 3 4 5; do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
dotnet restore Mimic.slnx -nologo -v q
dotnet build Mimic.slnx --no-restore -nologo -v q -clp:NoSummary
RUNNER=$(find ~/.nuget/packages/xunit.runner.console -path '*/tools/net48/xunit.console.exe' | head -1)
cd tests/bin/Debug
MONO_IOMAP=all xvfb-run -a mono "$RUNNER" Tests.dll -noshadow -parallel none -xml ../../TestResults.xml
