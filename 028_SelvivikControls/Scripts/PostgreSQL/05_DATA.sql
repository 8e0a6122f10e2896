-- Lookup rows. The program writes T_VERSION_MAP with its own version when it creates the repository.
-- DATA FOR TABLE T_VERSION_MAP
REM INSERTING into T_VERSION_MAP
insert into T_VERSION_MAP (APP_VERSION,PREVIOUS_VERSION,DB_VERSION,SCRIPT_VERSION) values ('0',null,'0','0');
-- END DATA FOR TABLE T_VERSION_MAP
