#!/bin/bash
# Installs what is missing (Debian's mono-devel, xvfb, ffmpeg and sox; gcc and the libraries the
# native sound stand-ins build on; the NuGet packages),
# builds every project of Mimic.slnx and runs every test under Mono. Run as root from the checkout.
set -e
cd "$(dirname "$0")"
PACKAGES="mono-devel xvfb xauth ffmpeg sox hunspell-en-us fontconfig fonts-dejavu-core gcc libc6-dev libsoxr0 libmp3lame0 libmpg123-0"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
	apt-get update -q
	DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PACKAGES
fi
dotnet restore Mimic.slnx -nologo -v q
dotnet build Mimic.slnx --no-restore -nologo -v q -clp:NoSummary
RUNNER=$(find ~/.nuget/packages/xunit.runner.console -path '*/tools/net48/xunit.console.exe' | head -1)
cd tests/bin/Debug
MONO_IOMAP=all xvfb-run -a mono "$RUNNER" Tests.dll -noshadow -parallel none -xml ../../TestResults.xml
