#!/usr/bin/env bash
# Makes the TLS certificate of the Google stand-in server (GoogleServer.exe): a local CA and a server certificate for
# 127.0.0.1 and localhost, signed by that CA, written as certs/server.pfx (empty password) which the server loads; then
# puts the CA into Mono's trust store with cert-sync (Mono's SslStream only accepts certificates that chain to it).
# cert-sync makes the store equal to the list it is given, so it gets the system's CA bundle plus this CA.
# The CA name holds its time of making: cert-sync keys certificates by their name, so a CA made on another run
# under the same name would keep this one out.
# As root it writes the machine store, otherwise the user's. Existing files are kept; run with --new to remake them.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/certs"
mkdir -p "$dir"
cd "$dir"

if ! command -v openssl >/dev/null 2>&1; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl >/dev/null
fi
if [ "${1:-}" = "--new" ]; then
    rm -f ca.key ca.crt ca.srl server.key server.csr server.crt server.pfx
fi

if [ ! -f ca.key ] || [ ! -f ca.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
        -subj "/CN=GMailBackup Google stand-in CA $(date +%s)" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    rm -f server.crt server.pfx
fi

if [ ! -f server.pfx ]; then
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
    # DNS:127.0.0.1 too: Mono's btls compares the host given to AuthenticateAsClient with DNS names only.
    printf '%s\n' "subjectAltName=IP:127.0.0.1,DNS:localhost,DNS:127.0.0.1" "basicConstraints=CA:FALSE" \
        "keyUsage=critical,digitalSignature,keyEncipherment" "extendedKeyUsage=serverAuth" > server.ext
    openssl x509 -req -sha256 -days 825 -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -extfile server.ext -out server.crt 2>/dev/null
    # PBE-SHA1-3DES and a SHA-1 MAC: the PKCS#12 form Mono 6.8 can read (OpenSSL 3's default AES form it cannot).
    openssl pkcs12 -export -in server.crt -inkey server.key -certfile ca.crt -out server.pfx -passout pass: \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
    rm -f server.csr server.ext
fi

bundle="$(mktemp)"
trap 'rm -f "$bundle"' EXIT
if [ -f /etc/ssl/certs/ca-certificates.crt ]; then
    cat /etc/ssl/certs/ca-certificates.crt > "$bundle"
else
    echo "warning: no /etc/ssl/certs/ca-certificates.crt; Mono's store will hold only the stand-in CA" >&2
fi
cat ca.crt >> "$bundle"
if [ "$(id -u)" = "0" ]; then
    cert-sync "$bundle" | grep -E "trust|Import" | tail -n 2
else
    cert-sync --user "$bundle" | grep -E "trust|Import" | tail -n 2
fi
echo "certificate: $dir/server.pfx (CA $dir/ca.crt)"
