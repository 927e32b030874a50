# Builds and starts the stand-in of the licence server (stubs/LicenseServer, refuses every registration) on a free port
# of 127.0.0.1 and exports LICENSE_SERVER_URL, the address of its endpoint.
source "$(dirname "${BASH_SOURCE[0]}")/stub-server.sh"

license_server_answers() {
  [ "$(curl -sf -d SchoolNumber=0 -d RegistrationKey=0 "$1" 2>/dev/null)" = "False" ]
}

start_stub_server "${TMPDIR:-/tmp}/program-stubs/license" "$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)/stubs/LicenseServer" / license_server_answers
export LICENSE_SERVER_URL="$STUB_SERVER_URL"
echo "Licence server stand-in: $LICENSE_SERVER_URL"
