#!/bin/sh
# Writes the blank placeholder .resources files the forms load through ResourceManager.
# Needs Debian's mono (mcs, mono). Run from anywhere; the outputs are committed.
set -e
cd "$(dirname "$0")/../.."
tmp=$(mktemp -d)
mcs -nologo -r:System.Drawing.dll -out:"$tmp/BlankResources.exe" tools/blankres/BlankResources.cs
run() { mono "$tmp/BlankResources.exe" "$@"; }

run Veldaren.VisualRegExp/res/VisualRegExpMaker.resources \
	'imgLocicals.ImageStream=images:4:16x16' '$this.Icon=icon:16x16'

r=Veldaren.Net.NewsSpider/res
run $r/NewsSpiderControl.resources 'btnWizard.Image=bitmap:16x16' 'btnAbout.Image=bitmap:16x16' \
	'btnHelp.Image=bitmap:16x16' 'bbAbout.Image=bitmap:16x16' 'iconsList.ImageStream=images:24:16x16'
run $r/GroupsListEditor_New.resources 'pictBox.Image=bitmap:32x32'
run $r/ServerMControl.resources 'pictServers.Image=bitmap:32x32' 'btnAddServer.Image=bitmap:16x16' \
	'btnRemove.Image=bitmap:16x16'
run $r/GroupsListCash.resources 'pictNodeBox.Image=bitmap:32x32' 'btnNewCache.Image=bitmap:16x16' \
	'imgList.ImageStream=images:2:16x16' 'btnUpdate.Image=bitmap:16x16' 'btnRemove.Image=bitmap:16x16'
run $r/AdvancedFilterControl.resources 'imgList.ImageStream=images:2:16x16'
run $r/GroupsListsView.resources 'iconsList.ImageStream=images:1:32x32' 'btnAdd.Image=bitmap:16x16' \
	'btnRemove.Image=bitmap:16x16'
run $r/TaskInfoForm.resources 'btnOpenResults.Image=bitmap:16x16' '$this.Icon=icon:16x16'
run $r/TaskWizardForm.resources 'imageList.ImageStream=images:1:32x32' \
	'imagesState.ImageStream=images:1:16x16' 'pictureBox1.Image=bitmap:250x419'
run $r/TasksMControl.resources 'pictStatusBox.Image=bitmap:32x32' 'btnRemove.Image=bitmap:16x16' \
	'btnRun.Image=bitmap:16x16' 'btnAdd.Image=bitmap:16x16' 'btnWizard.Image=bitmap:16x16'
run $r/PreViewControl.resources 'btnPreView.Image=bitmap:16x16'
run $r/SpidingMControl.resources 'imageList1.ImageStream=images:1:32x32' 'btnPause.Image=bitmap:16x16' \
	'btnRun.Image=bitmap:16x16' 'btnStop.Image=bitmap:16x16' 'btnRemove.Image=bitmap:16x16' \
	'btnShowInfo.Image=bitmap:16x16' 'btnOpenResults.Image=bitmap:16x16'
run $r/NoPictures.jpg 160x120

run TContainer/res/TContainer.resources '$this.Icon=icon:16x16'

rm -rf "$tmp"
