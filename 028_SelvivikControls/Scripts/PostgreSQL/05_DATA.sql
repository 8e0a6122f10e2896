-- Lookup rows. The program writes T_VERSION_MAP with its own version when it creates the repository.
-- DATA FOR TABLE T_VERSION_MAP
REM INSERTING into T_VERSION_MAP
insert into T_VERSION_MAP (APP_VERSION,PREVIOUS_VERSION,DB_VERSION,SCRIPT_VERSION) values ('0',null,'0','0');
-- END DATA FOR TABLE T_VERSION_MAP
-- The first user of a new repository: admin, in the Administrator group, with the password admin
-- encrypted under the settings file's SecurityKey (changed under Admin options, My Account).
-- DATA FOR TABLE T_GROUPS
REM INSERTING into T_GROUPS
insert into T_GROUPS (GROUP_NAME) values ('Administrator');
-- END DATA FOR TABLE T_GROUPS
-- DATA FOR TABLE T_LOGIN_USERS
REM INSERTING into T_LOGIN_USERS
insert into T_LOGIN_USERS (USER_NAME,PASSWORD,IS_ADMIN,IS_LOCKED,FULL_NAME,IS_LDAP_USER,IS_REPORTING_USER) values ('admin','hDdm9NZMqB54zbH5hecYMLNZ1SS5Pfypmom7xh33jPrQ5jWHRTQJbqUFLIYnbdKmT0aztUuXPQxW6Kdkakweq8ex9iHOKXEtjECTVFKGyuM=','Y','N','Administrator','N','N');
-- END DATA FOR TABLE T_LOGIN_USERS
-- DATA FOR TABLE T_MAPPING_USERGROUPS
REM INSERTING into T_MAPPING_USERGROUPS
insert into T_MAPPING_USERGROUPS (USER_ID,USER_NAME,USERNAME,GROUP_ID,GROUP_NAME) select u.USER_ID, u.USER_NAME, u.USER_NAME, g.GROUP_ID, g.GROUP_NAME from T_LOGIN_USERS u, T_GROUPS g where u.USER_NAME = 'admin' and g.GROUP_NAME = 'Administrator';
-- END DATA FOR TABLE T_MAPPING_USERGROUPS
-- One e-mail template row per plan type that mails its runs; the program fills empty templates
-- with its defaults when it reads them.
-- DATA FOR TABLE T_EMAIL_TEMPLATE
REM INSERTING into T_EMAIL_TEMPLATE
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (1);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (2);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (3);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (4);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (5);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (6);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (7);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (8);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (9);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (10);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (12);
insert into T_EMAIL_TEMPLATE (TP_TYPE) values (13);
-- END DATA FOR TABLE T_EMAIL_TEMPLATE
