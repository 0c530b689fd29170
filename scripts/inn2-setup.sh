#!/bin/bash
# Sets up the NNTP test host for the tests and for trying the program here:
# Debian's inn2 on 127.0.0.1:119 and Debian's microsocks as SOCKS5 proxies on loopback.
# Safe to run again: it installs and starts only what is missing.
#   news server : 127.0.0.1:119, reading and posting open to 127.0.0.1 without login;
#                 AUTHINFO account reader / readerpw (ckpasswd, /etc/news/readers.passwd)
#   groups      : test.nntp.lib, test.spider.text, test.spider.bin, test.spider.misc (posting allowed)
#   SOCKS5      : 127.0.0.1:1080 without login, 127.0.0.1:1081 with user socks / sockspw
set -e

NEWSBIN=/usr/lib/news/bin
TEST_GROUPS="test.nntp.lib test.spider.text test.spider.bin test.spider.misc"

answers() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }

if ! dpkg -s inn2 >/dev/null 2>&1 || ! dpkg -s microsocks >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q
    # inn2's postinst fails here until its domain is set (below); dpkg --configure finishes it
    apt-get install -y -q inn2 microsocks || true
fi

# inn2's postinst stops when the host has no domain: set one, then let it finish
if ! grep -q '^domain:' /etc/news/inn.conf; then
    sed -i 's/^#domain:.*/domain:                      test.local/' /etc/news/inn.conf
    grep -q '^domain:' /etc/news/inn.conf || echo 'domain:                      test.local' >> /etc/news/inn.conf
fi
if [ "$(dpkg-query -W -f='${Status}' inn2 2>/dev/null)" != "install ok installed" ]; then
    DEBIAN_FRONTEND=noninteractive dpkg --configure -a
fi
dpkg-query -W -f='${Status}\n' inn2 microsocks | grep -vq 'install ok installed' && { echo "inn2 or microsocks is not installed" >&2; exit 1; }

# innd takes 127.0.0.1 as its feeding peer ME; readers from 127.0.0.1 must go to nnrpd instead
RELOAD=
if grep -q '"localhost, 127.0.0.1, ::1"' /etc/news/incoming.conf; then
    sed -i 's/^\( *hostname: *\)"localhost, 127.0.0.1, ::1"/\1"::1"/' /etc/news/incoming.conf
    RELOAD=1
fi

# readers: 127.0.0.1 reads and posts without login; reader/readerpw logs in with AUTHINFO
if [ ! -s /etc/news/readers.passwd ]; then
    perl -e 'print "reader:", crypt("readerpw", q($6$nntptest$)), "\n"' > /etc/news/readers.passwd
fi
chown root:news /etc/news/readers.passwd
chmod 640 /etc/news/readers.passwd
cat > /etc/news/readers.conf <<'CONF'
auth "localhost" {
    hosts: "localhost, 127.0.0.1, ::1, stdin"
    default: "<localhost>"
}
auth "readers" {
    hosts: "*"
    auth: "ckpasswd -f /etc/news/readers.passwd"
}
access "localhost" {
    users: "<localhost>"
    newsgroups: "*"
    access: RPAN
    addcanlockuser: none
}
access "readers" {
    users: "reader"
    newsgroups: "*"
    access: RPAN
    addcanlockuser: none
}
CONF

if ! answers 119; then
    su news -s /bin/sh -c "$NEWSBIN/rc.news" >/dev/null 2>&1 || true
fi
i=0
until answers 119; do
    i=$((i + 1))
    [ $i -gt 60 ] && { echo "inn2 does not answer on 127.0.0.1:119" >&2; exit 1; }
    sleep 1
done
until su news -s /bin/sh -c "$NEWSBIN/ctlinnd -t 5 mode" >/dev/null 2>&1; do
    i=$((i + 1))
    [ $i -gt 60 ] && { echo "innd does not take control commands" >&2; exit 1; }
    sleep 1
done

[ -n "$RELOAD" ] && su news -s /bin/sh -c "$NEWSBIN/ctlinnd -s reload incoming.conf setup"
for g in $TEST_GROUPS; do
    grep -q "^$g " /var/lib/news/active || su news -s /bin/sh -c "$NEWSBIN/ctlinnd -s newgroup $g y tests"
done

if ! answers 1080; then
    setsid microsocks -i 127.0.0.1 -p 1080 >/dev/null 2>&1 < /dev/null &
fi
if ! answers 1081; then
    setsid microsocks -i 127.0.0.1 -p 1081 -u socks -P sockspw >/dev/null 2>&1 < /dev/null &
fi
i=0
until answers 1080 && answers 1081; do
    i=$((i + 1))
    [ $i -gt 20 ] && { echo "microsocks does not answer on 127.0.0.1:1080/1081" >&2; exit 1; }
    sleep 0.5
done
echo "inn2 on 127.0.0.1:119, microsocks on 127.0.0.1:1080 and 127.0.0.1:1081 (socks/sockspw)"
