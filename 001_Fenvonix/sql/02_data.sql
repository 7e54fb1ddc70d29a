-- A current database: db_version at AppDbPatch.LAST_DB_VER_NO (4, "26.04.29").
-- The 'auth' version row is left out: AuthorityPatch creates it and fills the authority tables on first start.
INSERT INTO db_version (code, ver) VALUES ('main', 4);
INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('main', 4, '26.04.29', '', NOW());
