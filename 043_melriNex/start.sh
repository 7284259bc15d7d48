#!/usr/bin/env bash
# Starts the add-on (melriNex.exe, built by `dotnet build 043_melriNex/melriNex.csproj`) under Mono
# and Xvfb against the Business One stand-ins. With no connection string on the command line the
# add-on connects with Spring's debugConnection (melriNex.exe.config): company SBODEMO, whose data
# the DI stand-in reads from $SBO_DATA_DIR/SBODEMO.db (default: a run folder under /tmp). A company
# made here gets the add-on's connections table (ZEDS_CONNECTIONS) with its fields, as the package
# Metadata/WELNOTRA defines them, and empty: its rows are written by the metadata installer.
# Logs: bin/Debug/net48/Logs/melriNex.log.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export SBO_DATA_DIR="${SBO_DATA_DIR:-${TMPDIR:-/tmp}/melriNex/data}" MONO_IOMAP=all
mkdir -p "$SBO_DATA_DIR"
if [ ! -f "$SBO_DATA_DIR/SBODEMO.db" ]; then
  sqlite3 "$SBO_DATA_DIR/SBODEMO.db" "CREATE TABLE OUTB (TableName TEXT, Descr TEXT, ObjectType INTEGER);
    INSERT INTO OUTB VALUES ('ZEDS_CONNECTIONS', 'Connection Strings', 0);
    CREATE TABLE CUFD (TableID TEXT, FieldID INTEGER, AliasID TEXT, Descr TEXT, TypeID TEXT, SizeID INTEGER, EditSize INTEGER, \"NotNull\" TEXT);
    INSERT INTO CUFD VALUES ('@ZEDS_CONNECTIONS', 0, 'Z_Value', 'Z Value', 'M', 10, 10, 'N'), ('@ZEDS_CONNECTIONS', 1, 'Z_Trusted', 'Z Trusted', 'A', 1, 1, 'N');
    CREATE TABLE \"@ZEDS_CONNECTIONS\" (Code TEXT, Name TEXT, U_Z_Value TEXT, U_Z_Trusted TEXT);"
fi
cd "$here/bin/Debug/net48"
exec xvfb-run -a mono melriNex.exe "$@"
