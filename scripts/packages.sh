#!/usr/bin/env bash
# Installs the Debian packages the build, the tests and the program need (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q --no-install-recommends mono-devel libmono-system-windows-forms4.0-cil \
    xvfb xauth x11-utils locales gcc libc6-dev libx11-dev microsocks xchm fp-utils-3.2.2 fonts-wine fontconfig \
    python3-fonttools xdg-utils
# The forms are laid out for Tahoma, a line 14 px at 8.25 pt: Wine's metric twin of it. Wine's copy
# asks for its typographic metrics, whose line gap makes a line one em (11 px) for libgdiplus; the
# copy made here takes Windows' line spacing (win ascent and descent) into that gap, so libgdiplus
# gets 14 while Pango still draws a line 11 px high, as fits a button 20 px high. The forms that
# set no font were laid out for Microsoft Sans Serif, for which fontconfig gives Tahoma, not DejaVu.
mkdir -p /usr/local/share/fonts/wine-tahoma
/usr/bin/python3 - <<'PY'
from fontTools.ttLib import TTFont
for name in ('tahoma', 'tahomabd'):
    font = TTFont('/usr/share/wine/fonts/%s.ttf' % name)
    os2 = font['OS/2']
    os2.sTypoLineGap = os2.usWinAscent + os2.usWinDescent - os2.sTypoAscender + os2.sTypoDescender
    font.save('/usr/local/share/fonts/wine-tahoma/%s.ttf' % name)
PY
printf '<?xml version="1.0"?>\n<!DOCTYPE fontconfig SYSTEM "fonts.dtd">\n<fontconfig><alias binding="same"><family>Microsoft Sans Serif</family><prefer><family>Tahoma</family></prefer></alias></fontconfig>\n' > /etc/fonts/conf.d/70-wine-fonts.conf
fc-cache -f >/dev/null
locale -a | grep -qi 'en_US.iso88591' || localedef -i en_US -f ISO-8859-1 en_US.ISO-8859-1
