#!/bin/bash
# Lays a stand-in HotelTV install at FOLDER whose settings name the SINC server at URL, with a CA and a
# server certificate for HOST (localhost if not given) signed by it, and registers the install in Mono's registry
# (the folder that MONO_REGISTRY_PATH names, else Mono's default).
# Usage: stubs/install.sh FOLDER URL [HOST]
set -euo pipefail
host=${3:-localhost}
mkdir -p "$1"
folder=$(cd "$1" && pwd)
cp -R "$(dirname "$0")/HotelTV/." "$folder"
printf 'sinc_url = "%s"\n' "$2" > "$folder/php.ini"
ssl="$folder/Server/Apache/conf/ssl"
mkdir -p "$ssl"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=hospitalitysolutionCA \
	-keyout "$ssl/hospitalitysolutionCA.key" -out "$ssl/hospitalitysolutionCA.cer" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=$host" -addext "subjectAltName=DNS:$host" \
	-keyout "$ssl/server.key" -out "$ssl/server.csr" 2>/dev/null
openssl x509 -req -in "$ssl/server.csr" -CA "$ssl/hospitalitysolutionCA.cer" -CAkey "$ssl/hospitalitysolutionCA.key" \
	-CAcreateserial -copy_extensions copy -days 3650 -out "$ssl/server.crt" 2>/dev/null
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/quavilor/hoteltv"
mkdir -p "$key"
printf '<values><value name="InstallLocation" type="string">%s</value></values>\n' "$folder" > "$key/values.xml"
