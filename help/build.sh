#!/bin/sh
# Compiles TValue.chm from this folder with fp-utils' chmcmd. chmcmd 3.2.2 writes each [MAP]
# topic as the full path of the .hhp's folder plus the page, which the help viewer cannot find
# inside the file unless that folder is the root; so the pages are compiled in a copy that a
# private mount namespace makes the root, with /usr (and the /lib links) beside them.
set -e
cd "$(dirname "$0")"
t=$(mktemp -d)
cp *.html TValue.hhc TValue.hhp "$t"
mkdir "$t/usr" && cp -P /lib* "$t"
unshare -rm sh -c "mount --rbind /usr '$t/usr' && cd '$t' && chroot . $(readlink -f "$(command -v chmcmd)") TValue.hhp"
cp "$t/TValue.chm" .
rm -rf "$t"
