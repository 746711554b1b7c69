#!/usr/bin/env bash
# 安装缺少的软件，启动MariaDB，建库并载入表结构，编译全部项目并运行测试
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mariadb-server
fi
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS intex; CREATE USER IF NOT EXISTS intex@localhost IDENTIFIED BY 'intex'; GRANT ALL ON intex.* TO intex@localhost;"
mariadb intex < stubs/intex.sql
dotnet test tests
