#!/usr/bin/env bash
# Test servers' TLS: a local CA (trusted system-wide), a certificate LABEL.crt/LABEL.key for localhost
# and the names given, and the CA's CRL served over plain HTTP on 127.0.0.1:18080, where the
# certificate's CRL distribution point names it. Usage: ca.sh LABEL NAME... ; prints the state folder.
set -euo pipefail
state=/var/tmp/mmx-servers
mkdir -p "$state/ca"
cd "$state/ca"
if [ ! -f ca.key ]; then
	# The CA's name is new each time it is made, so no CRL that .NET cached for an earlier CA matches it.
	openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=MacMBoxExport test CA $(date +%s)" \
		-addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
	: > index.txt
	echo 1000 > crlnumber
	cat > ca.cnf <<CNF
[ ca ]
default_ca = local
[ local ]
database = $state/ca/index.txt
crlnumber = $state/ca/crlnumber
default_md = sha256
default_crl_days = 3650
CNF
fi
if ! cmp -s ca.crt /usr/local/share/ca-certificates/mmx-test-ca.crt; then
	cp ca.crt /usr/local/share/ca-certificates/mmx-test-ca.crt
	update-ca-certificates >/dev/null 2>&1
fi
openssl ca -config ca.cnf -gencrl -keyfile ca.key -cert ca.crt -out ca.crl.pem 2>/dev/null
openssl crl -in ca.crl.pem -outform DER -out ca.crl
label=$1
shift
names="DNS:localhost,IP:127.0.0.1"
for n in "$@"; do names="$names,DNS:$n"; done
if [ ! -f "$label.crt" ] || [ "$(cat "$label.names" 2>/dev/null)" != "$names" ]; then
	openssl req -newkey rsa:2048 -nodes -keyout "$label.key" -out "$label.csr" -subj "/CN=localhost" 2>/dev/null
	openssl x509 -req -in "$label.csr" -CA ca.crt -CAkey ca.key -CAcreateserial -out "$label.crt" -days 3650 -extfile <(printf "subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\ncrlDistributionPoints=URI:http://127.0.0.1:18080/ca.crl\n" "$names") 2>/dev/null
	echo "$names" > "$label.names"
fi
chmod 644 "$label.key"
if ! curl -sf -o /dev/null http://127.0.0.1:18080/ca.crl; then
	nohup python3 -m http.server 18080 --bind 127.0.0.1 --directory "$state/ca" >"$state/crl-http.log" 2>&1 &
	echo $! > "$state/crl-http.pid"
	for _ in $(seq 50); do curl -sf -o /dev/null http://127.0.0.1:18080/ca.crl && break; sleep 0.1; done
fi
echo "$state"
