-- A current database: db_version at AppDbPatch.LAST_DB_VER_NO (4, "26.04.29").
-- The 'auth' version row is left out: AuthorityPatch creates it and fills the authority tables on first start.
INSERT INTO db_version (code, ver) VALUES ('main', 4);
INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('main', 4, '26.04.29', '', NOW());
-- The rows the code takes as given: authority groups 1 (administrator) and 2 (office administrator, see
-- Authority.IsAdmin / IsOfficeAdmin; AuthorityPatch names them), and office 1 with storehouse 1 (the default
-- ocode and scode). Employees with a login are entered by the user.
INSERT INTO authority_user_group (code, name, data_created) VALUES (1, '관리자', NOW()), (2, '직원', NOW());
INSERT INTO offices (code, name, comp_name, data_created) VALUES (1, '본사', '본사', NOW());
INSERT INTO storehouses (code, name, data_created) VALUES (1, '기본창고', NOW());
INSERT INTO office_x_storehouse (ocode, scode) VALUES (1, 1);
