#!/usr/bin/env bash
# Starts an add-in in the stand-in host: bash example/start.sh config|main
# Plays the installer's part first: a registry of its own (MONO_REGISTRY_PATH) whose InstallDir
# points at the run folder ./run/. For main it also writes the config file there and starts the
# stand-in gateway on 127.0.0.1 with its sample project, and stops it when the add-in ends.
set -euo pipefail
cd "$(dirname "$0")/.."
mode=${1:-config}
run=$PWD/run
export MONO_REGISTRY_PATH=$run/registry
# The registry key and the config file's name are the add-in's own, as AddInConfig gives them.
key=$(sed -n 's/.*registry_path = @"SOFTWARE\\\(.*\)";.*/\1/p' src/Config/AddInConfig.cs | tr 'A-Z' 'a-z')
config=$(sed -n 's/.*file_config = "\(.*\)";.*/\1/p' src/Config/AddInConfig.cs)
mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/software/$key"
printf '<values>\n<value name="InstallDir" type="string">%s/</value>\n</values>\n' "$run" \
  > "$MONO_REGISTRY_PATH/LocalMachine/software/$key/values.xml"
dotnet build SoldeRa.sln -v q -nologo >/dev/null
if [ "$mode" = main ]; then
  port=8888 user=admin password=admin
  cat > "$run/$config" <<XML
<xml>
	<pg_ipaddr value="127.0.0.1" />
	<pg_username value="$user" />
	<pg_password value="$password" />
	<pg_xml_port value="$port" />
</xml>
XML
  mono stubs/Gateway/bin/Debug/net48/Gateway.exe --port $port --user $user --password $password &
  gateway=$!
  trap 'kill $gateway' EXIT
  sleep 1
fi
mono example/bin/Debug/net48/Example.exe "$mode"
