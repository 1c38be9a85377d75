-- Plainest schema of the item tables that FormMain.cherche reads (stock, supplier references, lot numbers),
-- for the SQLite databases behind the SQL Server Compact stand-in (DaltaRia.sdf) and the SQL Server stand-in.
-- Make a database with: sqlite3 DaltaRia.sdf < stubs/stock.sql
create table stock (s_id text primary key, s_modele text, s_cle1 text, s_cle2 text, s_cle3 text);
create table artfou (id_art text, ref_fou text);
create table artlot (id_art text, lib text);
