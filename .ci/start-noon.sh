# Builds and starts the stand-in of the Teamwork ("Noon") server (stubs/NoonServer) on a free port of 127.0.0.1, keeping
# its schools, accounts and files in a fresh folder, and exports NOON_SERVER_URL, the address of its endpoint.
source "$(dirname "${BASH_SOURCE[0]}")/stub-server.sh"

# IsServiceAvailable, signed as the client signs it: SHA-512 of "Noon" and the values.
noon_server_answers() {
  local signature
  signature=$(printf 'NoonIsServiceAvailable' | sha512sum | cut -d' ' -f1 | tr a-f A-F)
  [ "$(curl -sf -F Command=IsServiceAvailable -F "Signature=$signature" -F Complete=True "$1" 2>/dev/null)" = "True" ]
}

NOON_SERVER_DIR="${TMPDIR:-/tmp}/program-stubs/noon"
if ! { [ -s "$NOON_SERVER_DIR/url" ] && noon_server_answers "$(cat "$NOON_SERVER_DIR/url")"; }; then
  rm -rf "$NOON_SERVER_DIR/data"
fi
start_stub_server "$NOON_SERVER_DIR" "$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)/stubs/NoonServer" /ttg/Noon/Noon.php noon_server_answers --data "$NOON_SERVER_DIR/data"
export NOON_SERVER_URL="$STUB_SERVER_URL"
echo "Teamwork server stand-in: $NOON_SERVER_URL"
