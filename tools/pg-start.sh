#!/usr/bin/env bash
# Starts this machine's PostgreSQL (Debian's packages) for the DI stand-in: loopback only, the
# postgres user trusted on 127.0.0.1, and the database named in SBO_DI_CONNECTION (default sbo).
set -euo pipefail
ver=$(ls /etc/postgresql | sort -n | tail -1)
hba=/etc/postgresql/$ver/main/pg_hba.conf
if ! grep -q '^host all postgres 127.0.0.1/32 trust' "$hba"; then
  sed -i '1i host all postgres 127.0.0.1/32 trust' "$hba"
  pg_ctlcluster "$ver" main reload 2>/dev/null || true
fi
# The test run keeps a connection or more per test database open while it runs: room for a few hundred.
# Its databases are made anew each run and need no flush to disk at each commit, which the run otherwise mostly waits for.
conf=/etc/postgresql/$ver/main/conf.d/sbo.conf
want=$'max_connections = 1000\nfsync = off\nsynchronous_commit = off\nfull_page_writes = off'
if [ "$(cat "$conf" 2>/dev/null)" != "$want" ]; then
  echo "$want" > "$conf"
  pg_ctlcluster "$ver" main status >/dev/null 2>&1 && pg_ctlcluster "$ver" main restart
fi
# After a crash PostgreSQL syncs every database's files before it serves: wait up to ten minutes, not pg_ctl's one.
pg_ctlcluster "$ver" main status >/dev/null 2>&1 || pg_ctlcluster "$ver" main start -- -t 600
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
db=$(echo "${SBO_DI_CONNECTION:-Database=sbo}" | tr ';' '\n' | sed -n 's/^Database=//p')
db=${db:-sbo}
psql -h 127.0.0.1 -U postgres -tAc "select 1 from pg_database where datname='$db'" | grep -q 1 \
  || psql -h 127.0.0.1 -U postgres -qc "create database \"$db\""
