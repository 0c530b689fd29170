#!/bin/sh
# Writes the blank placeholder .resources files the forms load through ResourceManager.
# Needs Debian's mono (mcs, mono). Run from anywhere; the outputs are committed.
set -e
cd "$(dirname "$0")/../.."
tmp=$(mktemp -d)
mcs -nologo -r:System.Drawing.dll -out:"$tmp/BlankResources.exe" tools/blankres/BlankResources.cs
run() { mono "$tmp/BlankResources.exe" "$@"; }

run 003_VeldarenVisualRegExp/res/VisualRegExpMaker.resources \
	'imgLocicals.ImageStream=images:4:16x16' '$this.Icon=icon:16x16'

rm -rf "$tmp"
