# Starts MariaDB on 127.0.0.1:3306 with root allowed in over TCP without a password,
# which is the connection the main program's data layer expects by default.
if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

mariadb_socket=/run/mysqld/mysqld.sock
if ! mariadb-admin --socket="$mariadb_socket" -u root ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  if [ ! -d /var/lib/mysql/mysql ]; then
    mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  fi
  (mariadbd --user=mysql --datadir=/var/lib/mysql --bind-address=127.0.0.1 --port=3306 \
      --socket="$mariadb_socket" >/tmp/mariadb.log 2>&1 &)
  for _ in $(seq 1 60); do
    mariadb-admin --socket="$mariadb_socket" -u root ping >/dev/null 2>&1 && break
    sleep 1
  done
fi

# A fresh install lets root in only through the socket; let it in over TCP without a password too.
mariadb --socket="$mariadb_socket" -u root -e "
  ALTER USER 'root'@'localhost' IDENTIFIED VIA unix_socket OR mysql_native_password USING PASSWORD('');
  CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY '';
  GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
  FLUSH PRIVILEGES;"

mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 -u root ping
