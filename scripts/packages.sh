#!/usr/bin/env bash
# Installs the Debian packages the build, the tests and the program need (run as root).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update -q
apt-get install -y -q --no-install-recommends mono-devel libmono-system-windows-forms4.0-cil \
    xvfb xauth x11-utils locales gcc libc6-dev libx11-dev microsocks xchm fp-utils-3.2.2 fonts-wine fontconfig \
    python3-fonttools fonts-dejavu-core fonts-liberation2 xdg-utils openssl
# The forms are laid out for Tahoma, a line 14 px at 8.25 pt: Wine's metric twin of it. Wine's copy
# asks for its typographic metrics, whose line gap makes a line one em (11 px) for libgdiplus; the
# copy made here takes Windows' line spacing (win ascent and descent) into that gap, so libgdiplus
# gets 14 while Pango still draws a line 11 px high, as fits a button 20 px high. The forms that
# set no font were laid out for Microsoft Sans Serif, for which fontconfig gives Tahoma, not DejaVu.
# The term window of the regex builder is laid out for Comic Sans MS 9 pt, 6 px a character and a
# line 17 px. DejaVu Sans is as wide; its copy "DejaVu Sans Loose" gets a line gap that makes its
# line 1.39 em (17 px at 9 pt), and fontconfig gives it for Comic Sans MS. Liberation is the
# metric twin of Times New Roman (the About title) and Courier New (the filter lists).
mkdir -p /usr/local/share/fonts/wine-tahoma /usr/local/share/fonts/dejavu-loose
/usr/bin/python3 - <<'PY'
from fontTools.ttLib import TTFont
for name in ('tahoma', 'tahomabd'):
    font = TTFont('/usr/share/wine/fonts/%s.ttf' % name)
    os2 = font['OS/2']
    os2.sTypoLineGap = os2.usWinAscent + os2.usWinDescent - os2.sTypoAscender + os2.sTypoDescender
    font.save('/usr/local/share/fonts/wine-tahoma/%s.ttf' % name)
font = TTFont('/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf')
hhea = font['hhea']
hhea.lineGap = round(1.39 * font['head'].unitsPerEm) - hhea.ascent + hhea.descent
for record in font['name'].names:
    if record.nameID in (1, 3, 4, 16):
        record.string = 'DejaVu Sans Loose'
    elif record.nameID == 6:
        record.string = 'DejaVuSansLoose'
font.save('/usr/local/share/fonts/dejavu-loose/DejaVuSansLoose.ttf')
PY
printf '<?xml version="1.0"?>\n<!DOCTYPE fontconfig SYSTEM "fonts.dtd">\n<fontconfig><alias binding="same"><family>Microsoft Sans Serif</family><prefer><family>Tahoma</family></prefer></alias><alias binding="same"><family>Comic Sans MS</family><prefer><family>DejaVu Sans Loose</family></prefer></alias></fontconfig>\n' > /etc/fonts/conf.d/70-wine-fonts.conf
fc-cache -f >/dev/null
locale -a | grep -qi 'en_US.iso88591' || localedef -i en_US -f ISO-8859-1 en_US.ISO-8859-1
