#!/usr/bin/env bash
# Usage: ./run.sh test | ./run.sh example [text]
# Both first install Mono and MariaDB when they are missing, start MariaDB on 127.0.0.1 and load
# src/schema.sql into the databases quaratra and quaratra_test.
set -euo pipefail
cd "$(dirname "$0")"
sudo=""
[ "$(id -u)" -eq 0 ] || sudo=sudo

if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
    $sudo apt-get update
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends mono-devel mariadb-server
fi

if ! $sudo mariadb-admin ping >/dev/null 2>&1; then
    $sudo mkdir -p /run/mysqld
    $sudo chown mysql:mysql /run/mysqld
    $sudo setsid mariadbd --user=mysql --bind-address=127.0.0.1 >/tmp/mariadb.log 2>&1 < /dev/null &
    for _ in $(seq 60); do
        $sudo mariadb-admin ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

for db in quaratra quaratra_test; do
    $sudo mariadb -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'quaratra'@'%' IDENTIFIED BY 'quaratra';
        GRANT ALL ON $db.* TO 'quaratra'@'%';"
    $sudo mariadb "$db" < src/schema.sql
done

case "${1:-}" in
    test)
        dotnet build tests -c Release
        packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
        mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
            tests/bin/Release/net48/Manager.Model.Tests.dll
        ;;
    example)
        dotnet build example -c Release
        shift
        mono example/bin/Release/net48/Example.exe "$@"
        ;;
    *)
        echo "usage: $0 test | example [text]" >&2
        exit 2
        ;;
esac
