-- Stand-in schema of the ETL Validator repository, an outside database that the data-compare plan
-- module reads through ETLService, ETLMetaxService and the core's EtlValidatorClientDataManager and
-- EtlDBManager. It holds only the tables and columns that this program's queries read, for
-- PostgreSQL, the kind of database the program reaches through a PostgreSQL ETL connection; it is
-- no copy of the real repository and holds no rows.
-- The repository's own procedure and function that the program also calls (PROC_SELECT_SINGLEINPUT,
-- GetProject) are not part of it. Apply it to an empty database: psql -d <database> -f schema.sql
-- The test cases of a container (EtlDBManager: all, or those with the ids asked for).
CREATE TABLE t_test_case (
  tc_id integer,
  name text,
  sa_id integer,
  description text,
  verify_status text,
  tc_type integer,
  ws_id integer,
  created_by integer,
  creation_dt timestamp,
  notes text,
  export_guid text,
  comparision_type text,
  update_dt timestamp,
  updated_by integer,
  alm_conn_id integer,
  alm_test_case_path text,
  alm_run_info text,
  priority integer,
  is_readonly text,
  designxmldata text,
  purge_date timestamp,
  use_copy_cmd text,
  container_id integer,
  is_deleted integer,
  xml_file_map_id integer
);
CREATE TABLE t_users (
  user_id integer,
  user_name text
);
CREATE TABLE t_db_conn (
  conn_id integer,
  conn_name text
);
CREATE TABLE t_priority (
  priority_id integer,
  value text
);
-- The metadata tables (ETLMetaxService and its callers in the target report step): the target
-- side reads them under selvivik_metax., the source side the first three under metax.
CREATE SCHEMA selvivik_metax;
CREATE TABLE selvivik_metax.dg_testsuite (
  testsuite_id integer,
  company_id integer,
  testcase_id integer,
  workflow_id integer,
  testsuite_name text,
  testcase_name text
);
CREATE TABLE selvivik_metax.dg_testcase (
  testsuite_id integer,
  testcase_id integer,
  mapping_id integer
);
CREATE TABLE selvivik_metax.dg_component (
  testcase_id integer,
  view_id integer,
  component_name text
);
CREATE TABLE selvivik_metax.dg_testdata_folder (
  testdata_folder_id integer,
  folder_name text
);
CREATE SCHEMA metax;
CREATE TABLE metax.dg_testsuite (
  testsuite_id integer,
  company_id integer,
  testcase_id integer,
  workflow_id integer,
  testsuite_name text,
  testcase_name text
);
CREATE TABLE metax.dg_testcase (
  testsuite_id integer,
  testcase_id integer,
  mapping_id integer
);
CREATE TABLE metax.dg_component (
  testcase_id integer,
  view_id integer,
  component_name text
);
