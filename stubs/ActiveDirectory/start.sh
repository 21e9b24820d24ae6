#!/usr/bin/env bash
# Starts the Active Directory stand-in (Debian's slapd) on 127.0.0.1:38901 with the computers in
# computers.ldif and the rootDSE entry in rootdse.ldif, replacing a copy already running.
set -e
cd "$(dirname "$0")"
if [ -f /tmp/scanwin-ad/slapd.pid ]; then
    kill "$(cat /tmp/scanwin-ad/slapd.pid)" 2>/dev/null || true
    sleep 1
fi
rm -rf /tmp/scanwin-ad
mkdir -p /tmp/scanwin-ad/db /tmp/scanwin-ad/rootdse
/usr/sbin/slapadd -f slapd.conf -b "DC=scantest" -l computers.ldif
/usr/sbin/slapadd -f slapd.conf -b "DC=scantest/rootDSE" -l rootdse.ldif
/usr/sbin/slapd -f slapd.conf -h "ldap://127.0.0.1:38901/"
for i in $(seq 1 20); do
    ldapsearch -x -H ldap://127.0.0.1:38901 -b "DC=scantest" -s base >/dev/null 2>&1 && exit 0
    sleep 0.5
done
echo "the directory stand-in did not start" >&2
exit 1
