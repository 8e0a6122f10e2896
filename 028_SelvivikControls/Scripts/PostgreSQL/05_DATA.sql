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
-- The catalog views the cross-environment plan's run settings and rules show for a Tableau plan
-- (the views over T_TBLU_CATALOG_XML), and their columns; a rule is written on a column, so column
-- ids are unique over the views.
-- DATA FOR TABLE T_CATALOG_VIEW
REM INSERTING into T_CATALOG_VIEW
insert into T_CATALOG_VIEW (BI_PLATFORM,VIEW_ID,VIEW_NAME,DISPLAY_NAME,RUN_VIEW_NAME) values ('TABLEAU',1,'tblu_action_details','Actions','tblu_action_details');
insert into T_CATALOG_VIEW (BI_PLATFORM,VIEW_ID,VIEW_NAME,DISPLAY_NAME,RUN_VIEW_NAME) values ('TABLEAU',2,'tblu_dashboard_details','Dashboards','tblu_dashboard_details');
insert into T_CATALOG_VIEW (BI_PLATFORM,VIEW_ID,VIEW_NAME,DISPLAY_NAME,RUN_VIEW_NAME) values ('TABLEAU',3,'tblu_worksheet_filters','Worksheet Filters','tblu_worksheet_filters');
-- END DATA FOR TABLE T_CATALOG_VIEW
-- DATA FOR TABLE T_CATALOG_VIEW_COLUMN
REM INSERTING into T_CATALOG_VIEW_COLUMN
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,1,'action_name','Y');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,2,'action_caption','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,3,'activation_type','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,4,'source_dashboard','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,5,'source_worksheet','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,6,'command','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (1,7,'source_exclude_sheetname','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (2,8,'dashboard_name','Y');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (2,9,'worksheet_names','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (2,10,'column_name','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (3,11,'worksheet_name','Y');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (3,12,'filter_column','Y');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (3,13,'filter_class','N');
insert into T_CATALOG_VIEW_COLUMN (VIEW_ID,COLUMN_ID,COLUMN_NAME,IS_JOIN) values (3,14,'groupfilters','N');
-- END DATA FOR TABLE T_CATALOG_VIEW_COLUMN
