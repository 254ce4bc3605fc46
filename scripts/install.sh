#!/bin/sh
# Installs what this machine lacks to build, test and start the programs (Debian packages).
set -e
PKGS="curl mono-complete libmono-system-web-mvc3.0-cil libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light postgresql xvfb xauth"
MISSING=""
for p in $PKGS; do
    dpkg -s "$p" >/dev/null 2>&1 || MISSING="$MISSING $p"
done
if [ -n "$MISSING" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $MISSING
fi
