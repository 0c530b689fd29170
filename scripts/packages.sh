#!/usr/bin/env bash
# Installs the Debian packages the build, the tests and the program need (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q --no-install-recommends mono-devel libmono-system-windows-forms4.0-cil \
    xvfb xauth x11-utils locales gcc libc6-dev libx11-dev microsocks xchm fp-utils-3.2.2 fonts-wine fontconfig xdg-utils
# The forms are laid out for Tahoma: Wine's metric twin of it, made known to fontconfig.
if [ ! -f /etc/fonts/conf.d/70-wine-fonts.conf ]; then
    printf '<?xml version="1.0"?>\n<!DOCTYPE fontconfig SYSTEM "fonts.dtd">\n<fontconfig><dir>/usr/share/wine/fonts</dir></fontconfig>\n' > /etc/fonts/conf.d/70-wine-fonts.conf
    fc-cache -f >/dev/null
fi
locale -a | grep -qi 'en_US.iso88591' || localedef -i en_US -f ISO-8859-1 en_US.ISO-8859-1
