# Starts Azurite (Azure blob and table storage emulator) on 127.0.0.1 for the storage and cloud client tests.
# Sourced by .ci/run with "set -euo pipefail". Installs npm azurite 3.37.0 under .azurite/ if it is not there yet.
azurite_root="$(pwd)/.azurite"
azurite_bin="$azurite_root/npm/node_modules/.bin/azurite"

azurite_answers() {
  (exec 3<>/dev/tcp/127.0.0.1/10000 && exec 3<>/dev/tcp/127.0.0.1/10002) 2>/dev/null
}

if ! azurite_answers; then
  if ! command -v npm >/dev/null 2>&1; then
    apt-get update -qq && apt-get install -y -qq nodejs npm >/dev/null
  fi
  if [ ! -x "$azurite_bin" ]; then
    mkdir -p "$azurite_root/npm"
    npm install --prefix "$azurite_root/npm" --no-audit --no-fund --silent azurite@3.37.0
  fi
  mkdir -p "$azurite_root/data"
  nohup "$azurite_bin" --blobHost 127.0.0.1 --blobPort 10000 --tableHost 127.0.0.1 --tablePort 10002 \
    --skipApiVersionCheck --silent --location "$azurite_root/data" >"$azurite_root/azurite.log" 2>&1 &
  for _ in $(seq 1 60); do
    azurite_answers && break
    sleep 1
  done
  azurite_answers || { echo "Azurite did not start; see $azurite_root/azurite.log"; return 1; }
fi

export GIZMO_STORAGE="UseDevelopmentStorage=true"
