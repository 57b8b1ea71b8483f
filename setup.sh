# Shared setup of test.sh and start.sh (sourced): installs what is needed, starts PostgreSQL with the
# database e2e and the stub recipients, trusts the stub root, builds, and starts Xvfb without a display.
here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
packages="mono-complete xvfb xdotool unixodbc odbc-postgresql postgresql fonts-dejavu-core"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; } >&2 || exit 1
cluster=$(pg_lsclusters -h | awk 'NR==1 {print $1 " " $2}')
pg_ctlcluster $cluster start 2>/dev/null
sql() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'e2e'")" = 1 ] ||
	{ sql "CREATE ROLE e2e LOGIN PASSWORD 'e2e'" && sql "CREATE DATABASE e2e OWNER e2e"; } >&2 || exit 1
PGPASSWORD=e2e psql -q -h localhost -U e2e -d e2e -v ON_ERROR_STOP=1 -f "$here/db/schema.sql" -f "$here/stubs/seed.sql" >&2 || exit 1
certmgr -add -c Trust "$here/stubs/pki/root.cer" >/dev/null || exit 1
dotnet build "$here/src" -nologo -v q >&2 || exit 1
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
	export DISPLAY=:99
	Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
	sleep 1
fi
