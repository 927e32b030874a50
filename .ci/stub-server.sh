# Shared by .ci/start-noon.sh and .ci/start-license.sh: builds a stand-in server of stubs/ and starts it in the background
# on a free port of 127.0.0.1 (unless the one started before still answers), then waits until it answers.
#   start_stub_server <run folder> <project folder> <endpoint path> <probe function> [server options...]
# Sets STUB_SERVER_URL to the endpoint's address. The probe function gets that address and succeeds once it answers.
start_stub_server() {
  local dir=$1 project=$2 path=$3 probe=$4 url i
  shift 4
  command -v curl >/dev/null || { apt-get update -qq && apt-get install -y -qq curl >/dev/null; }
  mkdir -p "$dir"
  if [ -s "$dir/url" ] && "$probe" "$(cat "$dir/url")"; then
    STUB_SERVER_URL=$(cat "$dir/url")
    return 0
  fi
  dotnet build "$project" -c Release -nologo -v q
  nohup dotnet "$project/bin/Release/net10.0/$(basename "$project").dll" --port 0 "$@" </dev/null >"$dir/log" 2>&1 &
  echo $! >"$dir/pid"
  for i in $(seq 1 150); do
    url=$(sed -n 's/^Listening on //p' "$dir/log")
    if [ -n "$url" ] && "$probe" "$url$path"; then
      echo "$url$path" >"$dir/url"
      STUB_SERVER_URL="$url$path"
      return 0
    fi
    sleep 0.2
  done
  cat "$dir/log" >&2
  echo "$project does not answer" >&2
  return 1
}
