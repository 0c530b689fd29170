#!/usr/bin/env bash
# Builds every project and runs the tests under the Latin-1 locale, on a virtual display,
# with inn2 and microsocks started on loopback.
set -euo pipefail
cd "$(dirname "$0")/.."
[ -x scripts/inn2-setup.sh ] && bash scripts/inn2-setup.sh
export LANG=en_US.ISO-8859-1
xvfb-run -a dotnet test NewsSpider.slnx "$@"
