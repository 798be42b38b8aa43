-- CreateDatabase.sql: login role and database db9pm2c (PostgreSQL, run as sa in the server's default database; the Setup fills in {{SQL_PWD}}).
DO $do$ BEGIN
  IF EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'db9pm2c') THEN ALTER ROLE db9pm2c LOGIN PASSWORD $pwd${{SQL_PWD}}$pwd$;
  ELSE CREATE ROLE db9pm2c LOGIN PASSWORD $pwd${{SQL_PWD}}$pwd$; END IF;
END $do$;
SELECT 'CREATE DATABASE db9pm2c OWNER db9pm2c ENCODING ''UTF8'' TEMPLATE template0' WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'db9pm2c')
\gexec
ALTER DATABASE db9pm2c SET search_path = dbo, public;
