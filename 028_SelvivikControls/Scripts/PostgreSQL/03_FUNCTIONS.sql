-- One function per procedure the code calls, with exactly the parameters it sets (lower case; Npgsql
-- derives them from the catalog). Values the code reads back are INOUT or OUT parameters. Functions
-- that return rows hand back an unnamed cursor, which the data layer fetches inside its transaction.
-- DDL for Function DELETE_ALM_CONNECTIONS
CREATE OR REPLACE FUNCTION delete_alm_connections(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_alm_connection WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_BI_CATALOG
CREATE OR REPLACE FUNCTION delete_bi_catalog(v_bi_conn_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_bi_catalog WHERE bi_conn_id = v_bi_conn_id;
END;
$$;
-- DDL for Function DELETE_CATALOG_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_catalog_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_CATALOG_VIEW_COLUMNS
CREATE OR REPLACE FUNCTION delete_catalog_view_columns(v_testplan_id integer, v_t_catalog_view_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_catalog_selected_column WHERE testplan_id = v_testplan_id AND t_catalog_view_id = v_t_catalog_view_id;
END;
$$;
-- DDL for Function DELETE_CONN_GROUP_MAPPING
CREATE OR REPLACE FUNCTION delete_conn_group_mapping(v_connection_name text, v_connection_mapping text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_mapping_connection_groups WHERE connection_name = v_connection_name AND connection_mapping = v_connection_mapping;
END;
$$;
-- DDL for Function DELETE_DATA_STORE_ITEMS
CREATE OR REPLACE FUNCTION delete_data_store_items(v_parent_id text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_data_store_item WHERE parent_id = v_parent_id;
END;
$$;
-- DDL for Function DELETE_DC_TESTCASE
CREATE OR REPLACE FUNCTION delete_dc_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_dc_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_FT_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_ft_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_FUNCTIONAL_TESTCASE
CREATE OR REPLACE FUNCTION delete_functional_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_functional_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_GROUP
CREATE OR REPLACE FUNCTION delete_group(v_group_id integer, v_group_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_groups WHERE group_id = v_group_id AND group_name = v_group_name;
  IF FOUND THEN
    DELETE FROM t_mapping_usergroups WHERE group_id = v_group_id;
    DELETE FROM t_mapping_connection_groups WHERE group_id = v_group_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_LDAP_CONNECTIONS
CREATE OR REPLACE FUNCTION delete_ldap_connections(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_ldap_connection WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_METADATA_MODEL
CREATE OR REPLACE FUNCTION delete_metadata_model(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_metadata_model WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_METADATA_RULES
CREATE OR REPLACE FUNCTION delete_metadata_rules(v_guid integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_metadata_rule WHERE rule_guid = v_guid;
END;
$$;
-- DDL for Function DELETE_METADATA_VIEWS
DROP FUNCTION IF EXISTS delete_metadata_views(integer);
CREATE OR REPLACE FUNCTION delete_metadata_views(v_guid text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_metadata_view WHERE view_guid::text = v_guid;
END;
$$;
-- DDL for Function DELETE_PBI_CATALOG
CREATE OR REPLACE FUNCTION delete_pbi_catalog(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_pbi_catalog WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_PBI_PAGES_AND_PBI_VISUALS
CREATE OR REPLACE FUNCTION delete_pbi_pages_and_pbi_visuals(v_testcase_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_pbi_pages_and_pbi_visual WHERE testcase_id = v_testcase_id;
END;
$$;
-- DDL for Function DELETE_PHYQUERY_TESTCASE
CREATE OR REPLACE FUNCTION delete_phyquery_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_phyquery_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_PHYQUERY_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_phyquery_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_POWERBIVISUAL_RULES
CREATE OR REPLACE FUNCTION delete_powerbivisual_rules(v_rule_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_powerbivisual_rule WHERE rule_id = v_rule_id;
END;
$$;
-- DDL for Function DELETE_POWERBI_DATA
CREATE OR REPLACE FUNCTION delete_powerbi_data(v_parent_id text, v_mode integer, v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_powerbi_data WHERE parent_id = v_parent_id AND tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_POWERBI_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_powerbi_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_POWERBI_TEST_CASE
CREATE OR REPLACE FUNCTION delete_powerbi_test_case(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_powerbi_test_case WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_REPORT_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_report_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_SA_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_sa_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_SECURITY_POWERBI
CREATE OR REPLACE FUNCTION delete_security_powerbi(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_security_powerbi WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_SECURITY_TESTCASE
CREATE OR REPLACE FUNCTION delete_security_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_security_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_SECURITY_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_security_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_SSO_CONNECTIONS
CREATE OR REPLACE FUNCTION delete_sso_connections(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_sso_connection WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_STRESS_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_stress_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_SUBJECTAREA_TESTCASE
CREATE OR REPLACE FUNCTION delete_subjectarea_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_subjectarea_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_TESTCASE
CREATE OR REPLACE FUNCTION delete_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_TESTPLAN
CREATE OR REPLACE FUNCTION delete_testplan(v_tp_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_testplan WHERE tp_id = v_tp_id;
  -- The plan is no longer a test of the suites it was put in.
  DELETE FROM t_testsuite_object WHERE obj_type = 'TestPlan' AND obj_ref = v_tp_id::text;
END;
$$;
-- DDL for Function DELETE_TESTPLAN_GROUP_MAPPING
CREATE OR REPLACE FUNCTION delete_testplan_group_mapping(v_testplan_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_testplan_group_mapping WHERE testplan_id = v_testplan_id;
END;
$$;
-- DDL for Function DELETE_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- The runs go with their test case runs.
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testcase_run WHERE tp_id = v_id;
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testcase_run WHERE tp_run_id = v_id;
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_TESTSUITE
CREATE OR REPLACE FUNCTION delete_testsuite(v_ts_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_testsuite WHERE ts_id = v_ts_id;
END;
$$;
-- DDL for Function DELETE_TESTSUITE_OBJECTS
CREATE OR REPLACE FUNCTION delete_testsuite_objects(v_obj_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_testsuite_object WHERE obj_id = v_obj_id;
END;
$$;
-- DDL for Function DELETE_TP_JOBS
CREATE OR REPLACE FUNCTION delete_tp_jobs(v_job_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_tp_job WHERE job_name = v_job_name;
END;
$$;
-- DDL for Function DELETE_UPGRADE_TESTCASE
CREATE OR REPLACE FUNCTION delete_upgrade_testcase(v_tc_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_upgrade_testcase WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function DELETE_UPGRADE_TESTPLAN_RUNS
CREATE OR REPLACE FUNCTION delete_upgrade_testplan_runs(v_id integer, v_conditionstring text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_conditionstring) = 'ALL' THEN
    DELETE FROM t_testplan_run WHERE tp_id = v_id;
  ELSE
    DELETE FROM t_testplan_run WHERE tp_run_id = v_id;
  END IF;
END;
$$;
-- DDL for Function DELETE_USER_GROUP_MAPPING
CREATE OR REPLACE FUNCTION delete_user_group_mapping(v_user_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_mapping_usergroups WHERE user_id = v_user_id;
END;
$$;
-- DDL for Function DELETE_USER_MAPPING
CREATE OR REPLACE FUNCTION delete_user_mapping(v_user_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_login_users WHERE user_id = v_user_id;
END;
$$;
-- DDL for Function DELETE_WORKSHEET_JOB_COL_DATA
CREATE OR REPLACE FUNCTION delete_worksheet_job_col_data(v_task_id text, v_tc_id integer, v_testplan_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_worksheet_job_col_data WHERE task_id = v_task_id AND tc_id = v_tc_id AND testplan_id = v_testplan_id;
END;
$$;
-- DDL for Function GET_ALL_GROUPS
CREATE OR REPLACE FUNCTION get_all_groups()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.group_id AS group_id, t.group_name AS group_name FROM t_groups t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALL_KEYWORDS
CREATE OR REPLACE FUNCTION get_all_keywords()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_keywords t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALL_METADATA_MODELS
CREATE OR REPLACE FUNCTION get_all_metadata_models()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_by AS created_by, t.created_date AS created_date, t.xml AS model, t.id AS model_id, t.name AS model_name, t.tables AS model_tables, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_metadata_model t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALL_METADATA_RULES
CREATE OR REPLACE FUNCTION get_all_metadata_rules()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.complaint_ex AS complaint_ex, t.created_by AS created_by, t.created_date AS created_date, t.description AS description, t.is_active AS is_active, t.is_custom AS is_custom, t.non_complaint_ex AS non_complaint_ex, t.rule_bi_obj_type AS rule_bi_obj_type, t.rule_bi_tool AS rule_bi_tool, t.rule_failure_type AS rule_failure_type, t.rule_guid AS rule_guid, t.rule_id AS rule_id, t.rule_model AS rule_model, t.rule_name AS rule_name, t.rule_query AS rule_query, t.rule_severity AS rule_severity, t.rule_tag AS rule_tag, t.rule_type AS rule_type, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_metadata_rule t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALL_TESTSUITES
CREATE OR REPLACE FUNCTION get_all_testsuites()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_testsuite t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALL_T_WEB_RESPONSE_DETAILS
CREATE OR REPLACE FUNCTION get_all_t_web_response_details(v_testplanid integer, v_testplanrunid integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_web_response_detail t WHERE (v_testplanid IS NULL OR t.testplanid = v_testplanid) AND (v_testplanrunid IS NULL OR t.testplanrunid = v_testplanrunid);
  RETURN cur;
END;
$$;
-- DDL for Function GET_ALM_CONNECTIONS
CREATE OR REPLACE FUNCTION get_alm_connections(v_user_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_by AS created_by, t.created_date AS created_date, t.domain AS domain, t.host AS host, t.id AS id, t.name AS name, t.password AS password, t.portnumber AS portnumber, t.project AS project, t.protocol AS protocol, t.updated_by AS updated_by, t.updated_date AS updated_date, t.username AS username FROM t_alm_connection t WHERE (v_user_id IS NULL OR t.created_by = v_user_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_AUDIT_RESULTS
CREATE OR REPLACE FUNCTION get_audit_results(v_event_type text, v_user_id integer, v_start_time timestamp, v_end_time timestamp)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_audit t WHERE (v_event_type IS NULL OR t.event_type = v_event_type) AND (v_user_id IS NULL OR t.user_id = v_user_id) AND (v_start_time IS NULL OR t.start_time::date >= v_start_time::date) AND (v_end_time IS NULL OR t.start_time::date <= v_end_time::date) ORDER BY t.start_time;
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_CATALOG
CREATE OR REPLACE FUNCTION get_bi_catalog()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_catalog_prj1 AS bi_catalog_prj1, t.bi_catalog_prj2 AS bi_catalog_prj2, t.bi_catalog_subprj AS bi_catalog_subprj, t.bi_catalog_view1 AS bi_catalog_view1, t.bi_catalog_view2 AS bi_catalog_view2, t.bi_catalog_view3 AS bi_catalog_view3, t.bi_catalog_wrk1 AS bi_catalog_wrk1, t.bi_catalog_wrk2 AS bi_catalog_wrk2, t.bi_catalog_wrk3 AS bi_catalog_wrk3, t.bi_conn_id AS bi_conn_id, t.bi_conn_user AS bi_conn_user, t.catalog_id AS catalog_id FROM t_bi_catalog t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_BIMODEL_PREDEFINED_TAGS
CREATE OR REPLACE FUNCTION get_bimodel_predefined_tags(v_bi_conn_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.release AS release, t.environment_name AS environment_name FROM t_bimodel_predefined_tags t WHERE t.bi_conn_id = v_bi_conn_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_CATALOG_ID
CREATE OR REPLACE FUNCTION get_bi_catalog_id(v_bi_conn_id integer, v_bi_user text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_catalog_prj1 AS bi_catalog_prj1, t.bi_catalog_prj2 AS bi_catalog_prj2, t.bi_catalog_subprj AS bi_catalog_subprj, t.bi_catalog_view1 AS bi_catalog_view1, t.bi_catalog_view2 AS bi_catalog_view2, t.bi_catalog_view3 AS bi_catalog_view3, t.bi_catalog_wrk1 AS bi_catalog_wrk1, t.bi_catalog_wrk2 AS bi_catalog_wrk2, t.bi_catalog_wrk3 AS bi_catalog_wrk3, t.bi_conn_id AS bi_conn_id, t.bi_conn_user AS bi_conn_user, t.catalog_id AS catalog_id FROM t_bi_catalog t WHERE (v_bi_conn_id IS NULL OR t.bi_conn_id = v_bi_conn_id) AND (v_bi_user IS NULL OR t.bi_conn_user = v_bi_user);
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_FAVOURITES
CREATE OR REPLACE FUNCTION get_bi_favourites(v_user_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.fav_id AS fav_id, t.user_id AS user_id FROM t_bi_favourite t WHERE (v_user_id IS NULL OR t.user_id = v_user_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_FAVOURITES_FAV_ID
CREATE OR REPLACE FUNCTION get_bi_favourites_fav_id(v_user_id integer, v_fav_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.favourites AS favourites, t.fav_id AS fav_id, t.user_id AS user_id FROM t_bi_favourite t WHERE (v_user_id IS NULL OR t.user_id = v_user_id) AND (v_fav_id IS NULL OR t.fav_id = v_fav_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_BYTEA_DATA
DROP FUNCTION IF EXISTS get_bytea_data(text, text, integer, integer, integer);
-- v_tc_id is json so that the id is taken both as a number and as text (the Power BI
-- report run history sends it as text): Npgsql writes neither of them to the other's type.
CREATE OR REPLACE FUNCTION get_bytea_data(v_testplan_type text, v_type text, v_tp_id integer, v_tc_id json, v_tp_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
  tc integer := (v_tc_id #>> '{}')::integer;
BEGIN
  -- A test case's saved data (v_type 'benchmark') comes from the plan type's test case table, a
  -- run's data ('runhistory') from its test case run table (with the test case's description and
  -- what else the run keeps there), the plans' extra data ('addinfo') from the plans; all under
  -- the names the loaders read.
  IF v_type = 'addinfo' THEN
    OPEN cur FOR SELECT t.tp_id, t.selected_folders, t.alm_run_info FROM t_testplan t ORDER BY t.tp_id;
  ELSIF v_type = 'benchmark' AND v_testplan_type IN ('catalog', 'performance', 'stress', 'dashboard') THEN
    OPEN cur FOR SELECT t.parameters AS page_parameter, t.benchmark_data, t.description, t.permissions_data, t.audit_data, t.clientstate_xml, t.selectors_data, t.prompt_bm_data, t.markups_data, t.filters_data, t.params_data, t.properties FROM t_testcase t WHERE t.tp_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'benchmark' AND v_testplan_type = 'physicalquery' THEN
    OPEN cur FOR SELECT t.repxml_benchmark_data, t.phyqry_benchmark_data, t.logqry_benchmark_data, t.description FROM t_phyquery_testcase t WHERE t.tp_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'benchmark' AND v_testplan_type = 'powerbireporttp' THEN
    OPEN cur FOR SELECT t.benchmark_data, t.run_settings, t.filters_data, t.page_list_json, t.visual_list_json, t.description FROM t_powerbi_test_case t WHERE t.tp_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'benchmark' AND v_testplan_type = 'upgrade' THEN
    OPEN cur FOR SELECT t.run_settings, t.parameters AS report_parameter, t.clientstate_xml, t.selectors_data, t.description, t.markups_data, t.filters_data, t.params_data FROM t_upgrade_testcase t WHERE t.tp_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'benchmark' AND v_testplan_type = 'security' THEN
    OPEN cur FOR SELECT t.benchmark_data, t.description FROM t_security_testcase t WHERE t.tp_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'benchmark' AND v_testplan_type = 'datacompare' THEN
    OPEN cur FOR SELECT t.source_columns, t.source_columns_main, t.source_ddl, t.source_parameters, t.source_query_builder, t.source_markups_data, t.source_filters_data, t.source_params_data, t.source_cordinates, t.source_datamodelxml, t.target_columns, t.target_columns_main, t.target_ddl, t.target_parameters, t.target_query, t.target_datatypes, t.target_query_builder, t.target_markups_data, t.target_filters_data, t.target_params_data, t.target_cordinates, t.mapping, t.only_in_src_query, t.only_in_target_query, t.data_diff_query, t.matched_data_query, t.duplicate_source_query, t.duplicate_target_query, t.message, t.description, t.source_data, t.target_data FROM t_dc_testcase t WHERE t.testplan_id = v_tp_id AND t.tc_id = tc;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'catalog' THEN
    OPEN cur FOR SELECT t.*, t.pre_data AS pre_result_data, t.parameters AS parameter, t.post_data AS post_result_data FROM t_catalog_tc_run t WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'powerbireporttp' THEN
    -- The Power BI run histories give the case run's own id: a report's pages and visuals are
    -- stored with no test case id of their own.
    OPEN cur FOR SELECT t.* FROM t_powerbi_tc_run t WHERE t.tp_id = v_tp_id AND t.tc_run_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type IN ('performance', 'dashboard') THEN
    OPEN cur FOR SELECT t.resultdata, t.prompt_rs_data, t.metrics_data, t.meta_data, t.benchmark_data, t.prompt_bm_data, t.disposition, c.parameters AS page_parameter, c.description FROM t_testcase_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'datacompare' THEN
    OPEN cur FOR SELECT t.message, t.source_data, t.target_data, t.disposition, c.source_parameters, c.target_parameters, c.target_query, c.source_cordinates, c.target_cordinates, c.only_in_src_query, c.only_in_target_query, c.data_diff_query, c.matched_data_query, c.duplicate_source_query, c.duplicate_target_query, c.description FROM t_dc_tc_run t LEFT JOIN t_dc_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'security' THEN
    OPEN cur FOR SELECT t.*, c.description FROM t_security_tc_run t LEFT JOIN t_security_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'physicalquery' THEN
    OPEN cur FOR SELECT t.reportxml_bm AS reportxml_bm_data, t.phyquery_bm AS phyquery_bm_data, t.logquery_bm AS logquery_bm_data, t.reportxml_rs AS reportxml_rs_data, t.phyquery_rs AS phyquery_rs_data, t.logquery_rs AS logquery_rs_data, t.disposition, c.description FROM t_phyquery_tc_run t LEFT JOIN t_phyquery_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'subjectarea' THEN
    -- The subject area run history gives the case run's own id.
    OPEN cur FOR SELECT t.* FROM t_subjectarea_tc_run t WHERE t.tp_id = v_tp_id AND t.tc_run_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSIF v_type = 'runhistory' AND v_testplan_type = 'upgrade' THEN
    OPEN cur FOR SELECT t.run_settings, t.parameters AS parameter, t.pre_data AS pre_result_data, t.post_data AS post_result_data, t.differences_data, t.runstatus, t.differences, t.only_in_src_query, t.only_in_target_query, t.data_diff_query, t.matched_data_query, t.duplicate_source_query, t.duplicate_target_query, t.disposition, t.pre_markups_data, t.post_markups_data, t.pre_filters_data, t.post_filters_data, t.filters_diff_data, t.pre_params_data, t.post_params_data, c.description FROM t_upgrade_tc_run t LEFT JOIN t_upgrade_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id AND t.tc_id = tc AND t.tp_run_id = v_tp_run_id;
  ELSE
    OPEN cur FOR SELECT NULL::bytea AS data WHERE false;
  END IF;
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_RULES
CREATE OR REPLACE FUNCTION get_catalog_rules(v_view_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A view's rules with their column (its id and name) and the names of their view.
  OPEN cur FOR SELECT t.column_id AS column_id, c.column_name AS column_name, t.description AS description, CASE WHEN t.is_user_created = 1 THEN 'True' ELSE 'False' END AS is_user_created, t.rule_id AS rule_id, t.rule_name AS rule_name, t.rule_query_text AS rule_query, t.total_query AS total_query, v.display_name AS view_displayname, v.view_name AS view_name, v.run_view_name AS view_runname
    FROM t_catalog_rules t LEFT JOIN t_catalog_view_column c ON c.view_id = t.view_id AND c.column_id = t.column_id LEFT JOIN t_catalog_view v ON v.view_id = t.view_id WHERE (v_view_id IS NULL OR t.view_id = v_view_id) ORDER BY t.rule_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_RULE_RUNS
CREATE OR REPLACE FUNCTION get_catalog_rule_runs(v_tp_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- The catalog run saves its rule results through INSERT_POWERBIVISUAL_RULES_RUN; a rule's
  -- column is the one its rule is written on, its result rows are not saved with them.
  OPEN cur FOR SELECT t.bad_records_count AS bad_records_count, c.column_name AS column_name, t.good_records_count AS good_records_count, t.query AS query, NULL::text AS results_data, t.description AS rule_desc, t.rule_id AS rule_id, t.rule_name AS rule_name, t.run_status AS run_status, t.total_records_count AS total_records_count, t.view_id AS view_id
    FROM t_powerbivisual_rules_run t LEFT JOIN t_catalog_rules r ON r.rule_id = t.rule_id LEFT JOIN t_catalog_view_column c ON c.view_id = r.view_id AND c.column_id = r.column_id WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_SELECTED_COLUMNS
CREATE OR REPLACE FUNCTION get_catalog_selected_columns(v_testplan_id integer, v_t_catalog_view_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.col_id AS col_id, t.is_selected AS is_selected, t.data_differences AS data_differences, t.only_in_benchmark AS only_in_benchmark, t.only_in_run AS only_in_run FROM t_catalog_selected_column t WHERE (v_testplan_id IS NULL OR t.testplan_id = v_testplan_id) AND (v_t_catalog_view_id IS NULL OR t.t_catalog_view_id = v_t_catalog_view_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_TC_RUNS
CREATE OR REPLACE FUNCTION get_catalog_tc_runs(v_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.catalog_path AS catalog_path, t.conn_one_id AS conn_one_id, t.conn_one_user AS conn_one_user, t.conn_two_id AS conn_two_id, t.conn_two_user AS conn_two_user, t.final_runstatus AS final_runstatus, t.message AS message, t.object_type AS object_type, t.post_audit_status AS post_audit_status, t.post_end_time AS post_end_time, t.post_error AS post_error, t.post_perm_status AS post_perm_status, t.post_start_time AS post_start_time, t.post_status AS post_status, t.pre_audit_status AS pre_audit_status, t.pre_end_time AS pre_end_time, t.pre_error AS pre_error, t.pre_perm_status AS pre_perm_status, t.pre_start_time AS pre_start_time, t.pre_status AS pre_status, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id FROM t_catalog_tc_run t WHERE (v_run_id IS NULL OR t.run_id = v_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_VIEWS
CREATE OR REPLACE FUNCTION get_catalog_views(v_bi_platform text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.benchmark_count AS benchmark_count, t.benchmark_data AS benchmark_data, t.benchmark_query AS benchmark_query, t.data_diff_cnt AS data_diff_cnt, t.diff_data AS diff_data, t.diff_query AS diff_query, t.display_name AS display_name, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_src_data AS only_src_data, t.only_src_query AS only_src_query, t.only_tgt_data AS only_tgt_data, t.only_tgt_query AS only_tgt_query, t.result_count AS result_count, t.result_data AS result_data, t.result_query AS result_query, t.run_view_name AS run_view_name, t.view_id AS view_id, t.view_name AS view_name FROM t_catalog_view t WHERE (v_bi_platform IS NULL OR t.bi_platform = v_bi_platform);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_VIEW_COLUMNS
CREATE OR REPLACE FUNCTION get_catalog_view_columns(v_view_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.column_id AS column_id, t.column_name AS column_name, t.is_join AS is_join FROM t_catalog_view_column t WHERE (v_view_id IS NULL OR t.view_id = v_view_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CATALOG_VIEW_REPORT_RESULTS
CREATE OR REPLACE FUNCTION get_catalog_view_report_results(v_tp_run_id integer, v_testcase_id integer, v_testcase_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.view_id AS view_id, t.benchmark_query AS benchmark_query, t.result_query AS result_query, t.only_in_src_query AS only_src_query, t.only_in_tgt_query AS only_tgt_query, t.diff_query AS diff_query, t.only_src_data AS only_src_data, t.only_tgt_data AS only_tgt_data, t.diff_data AS diff_data, t.benchmark_data AS benchmark_data, t.result_data AS result_data, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.data_diff_cnt AS data_diff_cnt, t.benchmark_count AS benchmark_count, t.result_count AS result_count FROM t_catalog_view_report_result t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_testcase_id IS NULL OR t.testcase_id = v_testcase_id) AND (v_testcase_run_id IS NULL OR t.testcase_run_id = v_testcase_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_CONNECTION_GROUPS
CREATE OR REPLACE FUNCTION get_connection_groups(v_connection_name text, v_connection_mapping text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.group_id AS group_id, t.group_name AS group_name FROM t_mapping_connection_groups t WHERE (v_connection_name IS NULL OR t.connection_name = v_connection_name) AND (v_connection_mapping IS NULL OR t.connection_mapping = v_connection_mapping);
  RETURN cur;
END;
$$;
-- DDL for Function GET_DASHBOARDS_TP_ALL_RUNS
CREATE OR REPLACE FUNCTION get_dashboards_tp_all_runs(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- Every dashboard run of the plan, with the dashboard's name and description.
  OPEN cur FOR SELECT t.tc_run_id AS tc_run_id, t.tc_id AS tc_id, t.tp_run_id AS tp_run_id, t.start_time AS start_time, t.end_time AS end_time, t.bm_start_time AS benchmark_starttime, t.bm_end_time AS benchmark_endtime, t.bi_conn_id AS bi_conn_id, t.bi_user AS bi_user, c.page_name AS page_name, c.description AS description, t.disposition AS disposition
    FROM t_testcase_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE t.tp_id = v_tp_id ORDER BY t.tp_run_id, t.tc_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_DASHBOARD_CHARTS_DATA
CREATE OR REPLACE FUNCTION get_dashboard_charts_data(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- One point per run of the plan and status of its dashboards (with their prompts' status): how
  -- many dashboards ended so.
  OPEN cur FOR SELECT r.tp_run_id AS tp_run_id, r.tp_runtime AS tp_runtime, c.runstatus AS run_status, COALESCE(c.prompt_rs_status, 0) AS prompt_run_status, count(*) AS status_count
    FROM t_testplan_run r JOIN t_testcase_run c ON c.tp_run_id = r.tp_run_id WHERE r.tp_id = v_tp_id
    GROUP BY r.tp_run_id, r.tp_runtime, c.runstatus, COALESCE(c.prompt_rs_status, 0) ORDER BY r.tp_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_DATA_STORE_ITEMS
CREATE OR REPLACE FUNCTION get_data_store_items(v_parent_id text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- Each item under its own id (a job's id), which the loader matches its jobs by.
  OPEN cur FOR SELECT t.data AS data, t.data_id AS id FROM t_data_store_item t WHERE (v_parent_id IS NULL OR t.parent_id = v_parent_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_DB_CONNECTIONS
CREATE OR REPLACE FUNCTION get_db_connections(v_group_ids text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.additional_parameters AS additional_parameters, t.biconn_id AS biconn_id, t.database AS database, t.db_type AS db_type, t.driver AS driver, t.driver_path AS driver_path, t.driver_type AS driver_type, t.dsn AS dsn, t.etl_containerid AS etl_containerid, t.etl_jdbcurl AS etl_jdbcurl, t.etl_password AS etl_password, t.etl_serverurl AS etl_serverurl, t.etl_userid AS etl_userid, t.etl_username AS etl_username, t.host AS host, t.id AS id, t.is_etl AS is_etl, t.isusagetracking AS is_usagetracking, t.is_workschema AS is_workschema, t.name AS name, t.owner_name AS owner_name, t.password AS password, t.password_vaultid AS password_vaultid, t.path AS path, t.port AS port, t.service_name AS service_name, t.sid AS sid, t.sqlserver_auth_type AS sqlserver_auth_type, t.ssl_mode AS ssl_mode, t.usepassword_vault AS usepassword_vault, t.user_name AS username, t.vault_password AS vault_password FROM t_db_connection t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_DC_TESTCASES
CREATE OR REPLACE FUNCTION get_dc_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.biconn_id_one AS biconn_id_one, t.biconn_id_one_user AS biconn_id_one_user, t.biconn_id_two AS biconn_id_two, t.biconn_id_two_user AS biconn_id_two_user, t.created_date AS created_date, t.data_resultset AS data_resultset, t.dbconn_id_one AS dbconn_id_one, t.dbconn_id_two AS dbconn_id_two, t.format AS format, t.model_type AS model_type, t.modified_date AS modified_date, t.owner_created AS owner_created, t.owner_updated AS owner_updated, t.refresh_source_reportdata AS refresh_source_reportdata, t.refresh_target_reportdata AS refresh_target_reportdata, t.sourcebookmarkdata AS sourcebookmarkdata, t.sourcebookmarkdisplayname AS sourcebookmark_displayname, t.source_dataset_id AS source_dataset_id, t.source_end_time AS source_end_time, t.source_name AS source_name, t.source_pagenames AS source_pagenames, t.source_path AS source_path, t.source_project_id AS source_project_id, t.source_rls_model_id AS source_rls_model_id, t.source_rls_user_roles AS source_rls_user_roles, t.source_sap_report_cuid AS source_sap_report_cuid, t.source_site_id AS source_site_id, t.source_start_time AS source_start_time, t.source_table_name AS source_table_name, t.source_tab_user_id AS source_tab_user_id, t.source_tb_content_url AS source_tb_content_url, t.source_view_id AS source_view_id, t.source_workbook_id AS source_workbook_id, t.targetbookmarkdata AS targetbookmarkdata, t.targetbookmarkdisplayname AS targetbookmark_displayname, t.target_dataset_id AS target_dataset_id, t.target_end_time AS target_end_time, t.target_name AS target_name, t.target_pagenames AS target_pagenames, t.target_path AS target_path, t.target_project_id AS target_project_id, t.target_rls_model_id AS target_rls_model_id, t.target_rls_user_roles AS target_rls_user_roles, t.target_sap_report_cuid AS target_sap_report_cuid, t.target_site_id AS target_site_id, t.target_start_time AS target_start_time, t.target_table_name AS target_table_name, t.target_tab_user_id AS target_tab_user_id, t.target_tb_content_url AS target_tb_content_url, t.target_view_id AS target_view_id, t.target_workbook_id AS target_workbook_id, t.tc_compare_type AS tc_compare_type, t.tc_id AS tc_id, t.tc_type AS tc_type, t.testplan_id AS testplan_id FROM t_dc_testcase t WHERE (v_tp_id IS NULL OR t.testplan_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_EMAIL_TEMPLATES
CREATE OR REPLACE FUNCTION get_email_templates()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.email_template AS email_template, t.id AS id, t.sub_fail_template AS sub_fail_template, t.sub_template AS sub_template, t.summary_template AS summary_template, t.tp_type AS tp_type FROM t_email_template t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_FORMAT_TYPES
CREATE OR REPLACE FUNCTION get_format_types()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_formats t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_FT_RULERUN_DATA
CREATE OR REPLACE FUNCTION get_ft_rulerun_data(v_task_run_id integer, v_tc_run_id integer, v_tp_run_id integer, v_testplan_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.job_run_id AS job_run_id, t.column_name AS column_name, t.end_time AS end_time, t.failed_count AS failed_count, t.failed_count_query AS failed_count_query, t.message AS message, t.percentage_failed AS percentage_failed, t.rule_data AS rule_data, t.rule_desc AS rule_desc, t.rule_id AS rule_id, t.rule_name AS rule_name, t.rule_run_id AS rule_run_id, t.start_time AS start_time, t.status AS status, t.total_count AS total_count, t.total_count_query AS total_count_query, t.total_query AS total_query FROM t_ft_data_rulerun_detail t WHERE (v_task_run_id IS NULL OR t.task_run_id = v_task_run_id) AND (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_testplan_id IS NULL OR t.testplan_id = v_testplan_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_FT_TC_RUN_JOBDATA
DROP FUNCTION IF EXISTS get_ft_tc_run_jobdata(integer, integer, integer, integer);
CREATE OR REPLACE FUNCTION get_ft_tc_run_jobdata(v_task_id text, v_task_run_id integer, v_tc_run_id integer, v_tp_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bm_data AS bm_data, t.job_id AS job_id, t.run_data AS run_data FROM t_ft_job_run_detail t WHERE (v_task_id IS NULL OR t.task_id = v_task_id) AND (v_task_run_id IS NULL OR t.task_run_id = v_task_run_id) AND (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_FUNCTIONAL_TC_RUN
CREATE OR REPLACE FUNCTION get_functional_tc_run(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.end_time AS end_time, t.message AS message, t.start_time AS start_time, t.runstatus AS status, t.tc_run_id AS tc_run_id, t.tcjson AS testcase_json, t.tp_run_id AS tp_run_id FROM t_ft_testcase_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_FUNCTIONAL_TESTCASES
CREATE OR REPLACE FUNCTION get_functional_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.conn_id AS bi_conn_id, t.conn_user AS bi_user_name, t.description AS description, t.diagramxml AS diagram_xml, t.tc_id AS tc_id, t.tcjson AS testcase_json FROM t_functional_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id) ORDER BY t.tc_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_LDAP_CONNECTIONS
CREATE OR REPLACE FUNCTION get_ldap_connections(v_user_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.authtype AS authtype, t.basedn AS basedn, t.created_by AS created_by, t.created_date AS created_date, t.host AS host, t.id AS id, t.name AS name, t.password AS password, t.portnumber AS portnumber, t.updated_by AS updated_by, t.updated_date AS updated_date, t.userdn AS userdn, t.username AS username FROM t_ldap_connection t WHERE (v_user_id IS NULL OR t.created_by = v_user_id OR t.id = (SELECT u.ldap_con_id FROM t_login_users u WHERE u.user_id = v_user_id));
  RETURN cur;
END;
$$;
-- DDL for Function GET_LOGIN_USERS
CREATE OR REPLACE FUNCTION get_login_users()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.full_name AS full_name, t.is_admin AS is_admin, t.is_ldap_user AS is_ldap_user, t.is_reporting_user AS is_reporting_user, t.ldap_con_id AS ldap_con_id, t.mail_address AS mail_address, t.micro_server_url AS micro_server_url, t.password AS password, t.server_id AS server_id, t.server_url AS server_url, t.user_id AS user_id, t.user_name AS user_name FROM t_login_users t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_MAPPED_DATATYPES
CREATE OR REPLACE FUNCTION get_mapped_datatypes()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.datatype AS datatype, t.dm_type AS dm_type, t.firebird_mapped_type AS firebird_mapped_type, t.id AS id, t.mapped_type AS mapped_type, t.oracle_mapped_type AS oracle_mapped_type, t.postgres_mapped_type AS postgres_mapped_type, t.sqlserver_mapped_type AS sqlserver_mapped_type FROM t_mapping_datatypes t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_METADATA_MODEL
CREATE OR REPLACE FUNCTION get_metadata_model(v_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_by AS created_by, t.created_date AS created_date, t.xml AS model, t.id AS model_id, t.name AS model_name, t.tables AS model_tables, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_metadata_model t WHERE (v_id IS NULL OR t.id = v_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_METADATA_RULES
CREATE OR REPLACE FUNCTION get_metadata_rules(v_rule_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.complaint_ex AS complaint_ex, t.created_by AS created_by, t.created_date AS created_date, t.description AS description, t.is_active AS is_active, t.is_custom AS is_custom, t.non_complaint_ex AS non_complaint_ex, t.rule_bi_obj_type AS rule_bi_obj_type, t.rule_bi_tool AS rule_bi_tool, t.rule_failure_type AS rule_failure_type, t.rule_guid AS rule_guid, t.rule_id AS rule_id, t.rule_model AS rule_model, t.rule_name AS rule_name, t.rule_query AS rule_query, t.rule_severity AS rule_severity, t.rule_tag AS rule_tag, t.rule_type AS rule_type, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_metadata_rule t WHERE (v_rule_id IS NULL OR t.rule_id = v_rule_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_METADATA_VIEWS
CREATE OR REPLACE FUNCTION get_metadata_views()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.base_xml_path AS base_xml_path, t.bi_tool AS bi_tool, t.created_by AS created_by, t.created_date AS created_date, t.query_sql AS query_sql, t.sample_content AS sample_content, t.updated_by AS updated_by, t.updated_date AS updated_date, t.view_guid AS view_guid, t.view_name AS view_name FROM t_metadata_view t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_PBIPAGE_TESTCASEID
CREATE OR REPLACE FUNCTION get_pbipage_testcaseid()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- The next id for a report's page or visual.
  OPEN cur FOR SELECT nextval('t_pbipage_testcaseid_seq')::integer AS pbi_tcid;
  RETURN cur;
END;
$$;
-- DDL for Function GET_PBI_BOOKMARKS
CREATE OR REPLACE FUNCTION get_pbi_bookmarks(v_testcase_id integer, v_testcase_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.active_section AS active_section, t.bookmark_filters_json AS bookmark_filters_json, t.bookmark_id AS bookmark_id, t.display_name AS display_name, t.name AS name, t.options_json AS options_json, t.parent_bookmark_id AS parent_bookmark_id, t.sections_filters_json AS sections_filters_json, t.testcase_id AS testcase_id, t.visualcontainers_json AS visualcontainers_json FROM t_pbi_bookmark t WHERE (v_testcase_id IS NULL OR t.testcase_id = v_testcase_id) AND (v_testcase_run_id IS NULL OR t.testcase_run_id = v_testcase_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_PBI_PAGES
CREATE OR REPLACE FUNCTION get_pbi_pages(v_testcase_id integer, v_testcase_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.filters_json AS filters_json, t.page_displayname AS page_displayname, t.page_id AS page_id, t.page_name AS page_name, t.page_obj_id AS page_obj_id, t.testcase_id AS testcase_id FROM t_pbi_page t WHERE (v_testcase_id IS NULL OR t.testcase_id = v_testcase_id) AND (v_testcase_run_id IS NULL OR t.testcase_run_id = v_testcase_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_PBI_VISUALS
CREATE OR REPLACE FUNCTION get_pbi_visuals(v_testcase_id integer, v_testcase_run_id integer, v_page_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.config_json AS config_json, t.datatransform_json AS datatransform_json, t.filters_json AS filters_json, t.page_obj_id AS page_obj_id, t.query_json AS query_json, t.testcase_id AS testcase_id, t.visual_id AS visual_id FROM t_pbi_visual t WHERE (v_testcase_id IS NULL OR t.testcase_id = v_testcase_id) AND (v_testcase_run_id IS NULL OR t.testcase_run_id = v_testcase_run_id) AND (v_page_id IS NULL OR t.page_id = v_page_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_PHYQUERY_TC_RUNS
CREATE OR REPLACE FUNCTION get_phyquery_tc_runs(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.bm_end_time AS bm_end_time, t.bm_start_time AS bm_start_time, t.dashboard AS dashboard, t.end_time AS end_time, t.logquery_cmp_status AS logquery_cmp_status, t.logquery_diff AS logquery_diff_data, t.message AS message, t.parameters AS parameters, t.phyquery_cmp_status AS phyquery_cmp_status, t.phyquery_diff AS phyquery_diff_data, t.reportxml_cmp_status AS reportxml_cmp_status, t.reportxml_diff AS reportxml_diff_data, t.report_name AS report_name, t.report_path AS report_path, t.start_time AS start_time, t.subject_area AS subject_area, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id FROM t_phyquery_tc_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_PHYQUERY_TESTCASES
CREATE OR REPLACE FUNCTION get_phyquery_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.conn_id AS bi_conn_id, t.user_name AS bi_user_name, t.dashboard AS dashboard, t.end_time AS end_time, t.logqry_benchmark_status AS logqry_benchmark_status, t.message AS message, t.parameters AS parameters, t.phyqry_benchmark_status AS phyqry_benchmark_status, t.report_name AS report_name, t.report_path AS report_path, t.repxml_benchmark_status AS repxml_benchmark_status, t.start_time AS start_time, t.subject_area AS subject_area, t.tc_id AS tc_id FROM t_phyquery_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBIREPORTS_TC_RUNS
CREATE OR REPLACE FUNCTION get_powerbireports_tc_runs(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A report's benchmark times are kept in its test case's settings, not with its runs: they come
  -- back empty, under the names the run loaders read.
  OPEN cur FOR SELECT t.*, NULL::timestamp AS benchmark_starttime, NULL::timestamp AS benchmark_endtime, NULL::double precision AS benchmarkloadtime FROM t_powerbi_tc_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBIVISUAL_RULES
CREATE OR REPLACE FUNCTION get_powerbivisual_rules(v_tp_id integer, v_report_tc_id text, v_page_id text, v_visual_id text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_powerbivisual_rule t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id) AND (v_report_tc_id IS NULL OR t.report_tc_id = v_report_tc_id) AND (v_page_id IS NULL OR t.page_id = v_page_id) AND (v_visual_id IS NULL OR t.visual_id = v_visual_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBIVISUAL_RULES_RUN
CREATE OR REPLACE FUNCTION get_powerbivisual_rules_run(v_tp_run_id integer, v_tc_run_id integer, v_report_tc_id integer, v_report_id integer, v_page_run_id text, v_visual_run_id text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_powerbivisual_rules_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_report_tc_id IS NULL OR t.report_tc_id = v_report_tc_id) AND (v_report_id IS NULL OR t.report_id = v_report_id) AND (v_page_run_id IS NULL OR t.page_run_id = v_page_run_id) AND (v_visual_run_id IS NULL OR t.visual_run_id = v_visual_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_DATA_ITEMS
DROP FUNCTION IF EXISTS get_powerbi_data_items(integer, integer, text);
CREATE OR REPLACE FUNCTION get_powerbi_data_items(v_tc_id integer, v_parent_id text, v_id text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A report's data row and those of its pages and visuals are all stored under its id; the load
  -- picks each node's row by its ID.
  OPEN cur FOR SELECT t.id AS id, t.data AS data, t.filters AS filters, t.filters_table_list AS filters_table_list FROM t_powerbi_data t WHERE t.tc_id = v_tc_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_DATA_ITEMS_RUN
CREATE OR REPLACE FUNCTION get_powerbi_data_items_run(v_tc_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.id AS id, t.run_id AS run_id, t.benchmark_data AS benchmark_data, t.benchmark_filters AS benchmark_filters, t.benchmark_page_list AS benchmark_page_list, t.benchmark_visual_list AS benchmark_visual_list, t.diff_data AS diff_data, t.dup_src_data AS dup_src_data, t.dup_tgt_data AS dup_tgt_data, t.matched_data AS matched_data, t.only_src_data AS only_src_data, t.only_tgt_data AS only_tgt_data, t.run_data AS run_data, t.run_filters AS run_filters, t.run_page_list AS run_page_list, t.run_visual_list AS run_visual_list FROM t_powerbi_data_run t WHERE (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_SECURITY_MODELS
CREATE OR REPLACE FUNCTION get_powerbi_security_models(v_user_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_by AS created_by, t.created_date AS created_date, t.id AS id, t.modelname AS name, t.roles AS roles_list, t.userlist AS security_model_json, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_security_powerbi t WHERE (v_user_id IS NULL OR t.created_by = v_user_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_TESTCASES
CREATE OR REPLACE FUNCTION get_powerbi_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.conn_id AS bi_conn_id, t.conn_user AS bi_user_name, t.description AS description, t.group_id AS group_id, t.modeltype AS model_type, t.name AS name, t.tc_id AS tc_id, t.parent_id AS parent_id, t.tcjson AS testcase_json FROM t_powerbi_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id) ORDER BY t.tc_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_TESTCASES_RUN
CREATE OR REPLACE FUNCTION get_powerbi_testcases_run(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A run's report results are in t_powerbi_tc_run, its test case runs (as JSON) in
  -- t_powerbi_testcase_run; the reports come first, as the test case runs hang under them.
  OPEN cur FOR SELECT * FROM (
    SELECT t.end_time, t.final_run_status, t.model_type, t.name, t.parent_runid::text AS parent_run_id, t.run_status, t.start_time, t.tc_id, t.tc_run_id, NULL::text AS testcase_run_json, t.tp_run_id FROM t_powerbi_tc_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id)
    UNION ALL
    SELECT t.end_time, t.final_run_status, t.modeltype, t.name, t.parent_run_id, t.run_status, t.start_time, t.tc_id, t.tc_run_id, t.tcjson, t.tp_run_id FROM t_powerbi_testcase_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id)
  ) r ORDER BY r.testcase_run_json IS NOT NULL, r.tc_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_POWERBI_TEST_CASES
CREATE OR REPLACE FUNCTION get_powerbi_test_cases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.access AS access, t.apply_bookmark AS apply_bookmark, t.conn_id AS bi_conn_id, t.user_name AS bi_user_name, t.bookmarkdata AS bookmarkdata, t.compare_page_filters AS compare_page_filters, t.compare_report_filters AS compare_report_filters, t.compare_visual_filters AS compare_visual_filters, t.comp_page_list AS comp_page_list, t.comp_visual_list AS comp_visual_list, t.dataset_id AS dataset_id, t.data_resultset AS data_resultset, t.embed_url AS embed_url, t.end_time AS end_time, t.filterstablelist AS filterstablelist, t.filters_edited AS filters_edited, t.final_status AS final_status, t.get_page_filters AS get_page_filters, t.get_page_pdf AS get_page_pdf, t.get_report_filters AS get_report_filters, t.get_report_pdf AS get_report_pdf, t.get_visual_data AS get_visual_data, t.get_visual_filters AS get_visual_filters, t.group_id AS group_id, t.is_missing AS is_missing, t.load_time AS load_time, t.mapping_connectionid AS mapping_connectionid, t.mapping_embedurl AS mapping_embedurl, t.mapping_groupid AS mapping_groupid, t.mapping_name AS mapping_name, t.mapping_reportid AS mapping_reportid, t.mapping_workspacename AS mapping_workspacename, t.message AS message, t.model_type AS model_type, t.name AS name, t.noofusers AS noofusers, t.page_id AS page_id, t.parent_id AS parent_id, t.report_id AS report_id, t.start_time AS start_time, t.tc_id AS tc_id, t.title AS title, t.userroles_data AS userroles_data, t.visualtype AS visualtype, t.visual_id AS visual_id, t.web_url AS web_url FROM t_powerbi_test_case t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_REGFILE_COUNT
CREATE OR REPLACE FUNCTION get_regfile_count()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT count(*) AS regfile_count FROM t_regfile_data t;
  RETURN cur;
END;
$$;
-- DDL for Function GET_REGFILE_DATA
CREATE OR REPLACE FUNCTION get_regfile_data()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_regfile_data t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_REGTRAIL_DATA
CREATE OR REPLACE FUNCTION get_regtrail_data()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_date AS created_date, t.updated_date AS updated_date, t.utd_cname AS utd_cname, t.utd_cnum AS utd_contactnum, t.utd_email AS utd_email, t.utd_fname AS utd_fname, t.utd_lname AS utd_lname FROM t_regr_data t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_REG_COUNT
CREATE OR REPLACE FUNCTION get_reg_count()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT count(*) AS reg_count FROM t_regr_data t;
  RETURN cur;
END;
$$;
-- DDL for Function GET_REPORTS_CHARTS_DATA
CREATE OR REPLACE FUNCTION get_reports_charts_data(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- One point per run of the plan and status of its reports: how many reports ended so. A report
  -- plan's results are in t_report_tc_run, a Power BI plan's in t_powerbi_tc_run.
  OPEN cur FOR SELECT r.tp_run_id AS tp_run_id, r.tp_runtime AS tp_runtime, r.bi_conn_id AS bi_conn_id, r.bi_user AS bi_user, c.run_status AS run_status, c.reportxml_runstatus AS reportxml_runstatus, c.logquery_runstatus AS logquery_runstatus, c.format AS format, c.ignore_data_diff AS ignore_data_diff, c.model_type AS model_type, count(*) AS status_count
    FROM t_testplan_run r JOIN (
      SELECT t.tp_run_id, t.run_status, COALESCE(t.reportxml_run_status, 0) AS reportxml_runstatus, COALESCE(t.logquery_run_status, 0) AS logquery_runstatus, t.format, t.ignore_data_diff, NULL::text AS model_type FROM t_report_tc_run t
      UNION ALL
      SELECT t.tp_run_id, t.run_status, 0, 0, NULL::text, t.ignore_data_diff, t.model_type FROM t_powerbi_tc_run t
    ) c ON c.tp_run_id = r.tp_run_id WHERE r.tp_id = v_tp_id
    GROUP BY r.tp_run_id, r.tp_runtime, r.bi_conn_id, r.bi_user, c.run_status, c.reportxml_runstatus, c.logquery_runstatus, c.format, c.ignore_data_diff, c.model_type ORDER BY r.tp_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_REPORTS_TC_RUNS
CREATE OR REPLACE FUNCTION get_reports_tc_runs(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A run's report results (a sheet's under its report's run), with the report's path, name and model type.
  OPEN cur FOR SELECT t.*, t.parent_runid AS parent_run_id, c.page_path AS report_path, c.page_name AS report_name, c.model_type AS model_type FROM t_report_tc_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id) ORDER BY t.tc_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_RULE_FAILURES
CREATE OR REPLACE FUNCTION get_rule_failures(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.created_by AS created_by, t.created_date AS created_date, t.failure_id AS failure_id, t.failure_xml AS failure_xml, t.message AS message, t.rule_id AS rule_id, t.status AS status, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_rule_failure t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SECUIRTY_TESTCASES
CREATE OR REPLACE FUNCTION get_secuirty_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.access AS access, t.account_cuid AS account_cuid, t.account_id AS account_id, t.account_name AS account_name, t.account_type AS account_type, t.conn_id AS bi_conn_id, t.user_name AS bi_user_name, t.end_time AS end_time, t.start_time AS start_time, t.tc_id AS tc_id FROM t_security_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SECURITY_POWERBI
CREATE OR REPLACE FUNCTION get_security_powerbi(v_created_by integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.created_by AS created_by, t.created_date AS created_date, t.description AS description, t.id AS id, t.modelname AS name, t.roles AS roles_list, t.userlist AS security_model_json, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_security_powerbi t WHERE (v_created_by IS NULL OR t.created_by = v_created_by);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SECURITY_TC_RUNS
CREATE OR REPLACE FUNCTION get_security_tc_runs(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT c.access AS access, c.account_cuid AS account_cuid, c.account_id AS account_id, c.account_name AS account_name, c.account_type AS account_type, c.end_time AS benchmark_endtime, c.start_time AS benchmark_starttime, COALESCE(c.conn_id, t.bi_conn_id) AS bi_conn_id, COALESCE(c.user_name, t.bi_user) AS bi_user_name, t.differences AS differences, t.end_time AS end_time, t.message AS message, t.bi_conn_id AS run_bi_conn_id, t.bi_user AS run_bi_user, t.run_status AS run_status, t.start_time AS start_time, t.status AS status, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id FROM t_security_tc_run t LEFT JOIN t_security_testcase c ON c.tc_id = t.tc_id WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SSO_CONNECTIONS
CREATE OR REPLACE FUNCTION get_sso_connections()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_sso_connection t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_STRESS_RUN_DETAILS
CREATE OR REPLACE FUNCTION get_stress_run_details(v_testplanid integer, v_testplanrunid integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- The run's web responses, as the stress run writes them (INSERT_T_WEB_RESPONSE_DETAILS).
  OPEN cur FOR SELECT t.runid AS runid, t.runtime AS run_time, t.totaltime AS responsetime, t.usercount AS usercount, t.pagename AS pagename FROM t_web_response_detail t WHERE (v_testplanid IS NULL OR t.testplanid = v_testplanid) AND (v_testplanrunid IS NULL OR t.testplanrunid = v_testplanrunid) ORDER BY t.id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_STRESS_TESTCASE_RUNID
CREATE OR REPLACE FUNCTION get_stress_testcase_runid(v_tp_id integer, v_tc_id integer, v_tp_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- The callers take the first column of the first row as the page's run id.
  OPEN cur FOR SELECT t.tc_run_id FROM t_stress_tc_run t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id) AND (v_tc_id IS NULL OR t.tc_id = v_tc_id) AND (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SUBJECTAREA_BENCHMARKDATA
CREATE OR REPLACE FUNCTION get_subjectarea_benchmarkdata(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.benchmark_data AS benchmark_data, t.benchmark_time AS benchmark_time, t.bi_conn_id AS bi_conn_id, t.bi_conn_user AS bi_conn_user, t.message AS message, t.tc_id AS tc_id FROM t_subjectareas_data t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SUBJECTAREA_TC_RUNS
CREATE OR REPLACE FUNCTION get_subjectarea_tc_runs(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.end_time AS end_time, t.physical_query_status AS physical_query_status, t.result_data_status AS result_data_status, t.sa_test_type AS sa_test_type, t.start_time AS start_time, t.subject_area AS subject_area, t.tc_run_id AS tc_run_id FROM t_subjectarea_tc_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_SUBJECTAREA_TESTCASES
CREATE OR REPLACE FUNCTION get_subjectarea_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.description AS description, t.end_time AS end_time, t.selected_sa_items AS selected_sa_items, t.start_time AS start_time, t.subject_area AS subject_area, t.tc_id AS tc_id FROM t_subjectarea_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTCASES
CREATE OR REPLACE FUNCTION get_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.audit_status AS audit_status, t.benchmark_type AS benchmark_type, t.conn_id AS bi_conn_id, t.user_name AS bi_user_name, t.description AS description, t.end_time AS end_time, t.final_status AS final_status, t.format AS format, t.access AS page_access, t.model_type AS page_model_type, t.page_name AS page_name, t.page_path AS page_path, t.permissions_status AS permissions_status, t.project_id AS project_id, t.prompt_bm_status AS prompt_bm_status, t.report_defn AS report_defn, t.run_type AS run_type, t.sap_report_cuid AS sap_report_cuid, t.site_id AS site_id, t.sla_time AS sla_time, t.start_time AS start_time, t.tab_content_url AS tab_content_url, t.tab_user_id AS tab_user_id, t.tc_id AS tc_id, t.tp_mes AS testplan_message, t.view_id AS view_id, t.workbook_defn AS workbook_defn, t.workbook_id AS workbook_id FROM t_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTPLAN_GROUPS
CREATE OR REPLACE FUNCTION get_testplan_groups(v_testplan_id integer, v_testplan_name text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.group_id AS v_group_id, t.group_name AS v_group_name FROM t_testplan_group_mapping t WHERE (v_testplan_id IS NULL OR t.testplan_id = v_testplan_id) AND (v_testplan_name IS NULL OR t.testplan_name = v_testplan_name);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_LASTRUN_DETAILS
CREATE OR REPLACE FUNCTION get_testsuite_lastrun_details(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.created_by AS created_by, t.created_date AS created_date, t.datasources AS datasources, t.new_columns AS new_columns, t.new_views AS new_views, t.ts_id AS ts_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date, t.workbooks AS workbooks FROM t_testsuite_run t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id) ORDER BY t.ts_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_METADATA
CREATE OR REPLACE FUNCTION get_testsuite_metadata(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.column_count AS column_count, t.content AS content, t.created_by AS created_by, t.created_date AS created_date, t.datasource_count AS datasource_count, t.metadata_obj_id AS metadata_obj_id, t.obj_name AS obj_name, t.obj_path AS obj_path, t.obj_ref AS obj_ref, t.obj_type AS obj_type, t.revision AS revision, t.rule_bi_tool AS rule_bi_tool, t.rule_type AS rule_type, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date, t.view_count AS view_count FROM t_ts_metadata_object t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_OBJECTS
CREATE OR REPLACE FUNCTION get_testsuite_objects(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.active_flag AS active_flag, t.created_by AS created_by, t.created_date AS created_date, t.name AS obj_name, t.obj_ref AS obj_ref, t.obj_type AS obj_type, t.ts_id AS ts_id, t.obj_id AS ts_obj_id, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_testsuite_object t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_OBJECTS_COLUMNS
CREATE OR REPLACE FUNCTION get_testsuite_objects_columns(v_ts_id integer, v_ts_obj_id integer, v_ts_run_id integer, v_revision text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_testsuite_objects_column t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id) AND (v_ts_obj_id IS NULL OR t.ts_obj_id = v_ts_obj_id) AND (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id) AND (v_revision IS NULL OR t.revision = v_revision);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_OBJECTS_DATASOURCES
CREATE OR REPLACE FUNCTION get_testsuite_objects_datasources(v_ts_id integer, v_ts_obj_id integer, v_ts_run_id integer, v_revision text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_testsuite_objects_datasource t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id) AND (v_ts_obj_id IS NULL OR t.ts_obj_id = v_ts_obj_id) AND (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id) AND (v_revision IS NULL OR t.revision = v_revision);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_OBJECTS_VIEWS
CREATE OR REPLACE FUNCTION get_testsuite_objects_views(v_ts_id integer, v_ts_obj_id integer, v_ts_run_id integer, v_revision text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_testsuite_objects_view t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id) AND (v_ts_obj_id IS NULL OR t.ts_obj_id = v_ts_obj_id) AND (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id) AND (v_revision IS NULL OR t.revision = v_revision);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_RULEFAILURES
CREATE OR REPLACE FUNCTION get_testsuite_rulefailures(v_ts_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.created_by AS created_by, t.created_date AS created_date, t.failure_id AS failure_id, t.message AS failure_message, t.failure_xml AS failure_xml, t.rule_id AS rule_id, t.status AS status, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_rule_failure t WHERE (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_RUNDETAILS
CREATE OR REPLACE FUNCTION get_testsuite_rundetails(v_ts_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.column_count AS column_count, t.created_by AS created_by, t.created_date AS created_date, t.datasource_count AS datasource_count, t.metadata_obj_id AS metadata_obj_id, t.obj_name AS obj_name, t.obj_path AS obj_path, t.obj_ref AS obj_ref, t.obj_type AS obj_type, t.revision AS revision, t.rule_bi_tool AS rule_bi_tool, t.rule_type AS rule_type, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date, t.view_count AS view_count FROM t_ts_metadata_object t WHERE (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_RUNHISTORY
CREATE OR REPLACE FUNCTION get_testsuite_runhistory(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.column_count AS column_count, t.created_by AS created_by, t.created_date AS created_date, t.datasource_count AS datasource_count, t.metadata_obj_id AS metadata_obj_id, t.obj_name AS obj_name, t.obj_path AS obj_path, t.obj_ref AS obj_ref, t.obj_type AS obj_type, t.revision AS revision, t.rule_bi_tool AS rule_bi_tool, t.rule_type AS rule_type, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date, t.view_count AS view_count FROM t_ts_metadata_object t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_RUNS
CREATE OR REPLACE FUNCTION get_testsuite_runs(v_ts_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.created_by AS created_by, t.created_date AS created_date, t.ts_id AS ts_id, t.ts_run_id AS ts_run_id, t.updated_by AS updated_by, t.updated_date AS updated_date FROM t_testsuite_run t WHERE (v_ts_id IS NULL OR t.ts_id = v_ts_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTSUITE_TESTS_RUNS
CREATE OR REPLACE FUNCTION get_testsuite_tests_runs(v_ts_run_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.status AS status, t.ts_id AS ts_id, t.ts_obj_id AS ts_obj_id, t.ts_run_id AS ts_run_id, t.message AS ts_run_message FROM t_ts_tests_run t WHERE (v_ts_run_id IS NULL OR t.ts_run_id = v_ts_run_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_TS_TESTS_RUNID
CREATE OR REPLACE FUNCTION get_ts_tests_runid(v_ts_id integer, v_ts_run_id integer, v_ts_obj_id integer, OUT v_tp_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- The last run of the test plan that the suite's test refers to.
  SELECT MAX(r.tp_run_id) INTO v_tp_run_id FROM t_testplan_run r JOIN t_testsuite_object o ON o.obj_ref = r.tp_id::text WHERE o.obj_id = v_ts_obj_id AND (v_ts_id IS NULL OR o.ts_id = v_ts_id);
END;
$$;
-- DDL for Function GET_T_DC_RUN
CREATE OR REPLACE FUNCTION get_t_dc_run(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.biconn_id_one AS biconn_id_one, t.biconn_id_one_user AS biconn_id_one_user, t.biconn_id_two AS biconn_id_two, t.biconn_id_two_user AS biconn_id_two_user, t.compare_end_time AS compare_end_time, t.compare_start_time AS compare_start_time, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, t.data_diff_status AS data_diff_status, c.data_resultset AS data_resultset, t.dbconn_id_one AS dbconn_id_one, t.dbconn_id_two AS dbconn_id_two, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, t.duplicate_target_status AS duplicate_target_status, t.etl_testcase_run_details AS etl_testcase_run_details, t.format AS format, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, t.matched_data_status AS matched_data_status, c.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, t.only_in_src_status AS only_in_src_status, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, t.run_end_time AS run_end_time, t.run_start_time AS run_start_time, t.run_status AS run_status, c.source_name AS source_name, c.source_path AS source_path, c.source_table_name AS source_table_name, t.src_ext_end_time AS src_ext_end_time, t.src_ext_start_time AS src_ext_start_time, t.src_load_end_time AS src_load_end_time, t.src_load_start_time AS src_load_start_time, c.target_name AS target_name, c.target_path AS target_path, c.target_table_name AS target_table_name, c.tc_compare_type AS tc_compare_type, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, c.tc_type AS tc_type, t.tgt_ext_end_time AS tgt_ext_end_time, t.tgt_ext_start_time AS tgt_ext_start_time, t.tgt_load_end_time AS tgt_load_end_time, t.tgt_load_start_time AS tgt_load_start_time, t.tp_run_id AS tp_run_id FROM t_dc_tc_run t LEFT JOIN t_dc_testcase c ON c.tc_id = t.tc_id WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_DC_RUN_TESTCASE
CREATE OR REPLACE FUNCTION get_t_dc_run_testcase(v_tc_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.biconn_id_one AS biconn_id_one, t.biconn_id_one_user AS biconn_id_one_user, t.biconn_id_two AS biconn_id_two, t.biconn_id_two_user AS biconn_id_two_user, t.compare_end_time AS compare_end_time, t.compare_start_time AS compare_start_time, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, c.data_diff_query AS data_diff_query, t.data_diff_status AS data_diff_status, t.dbconn_id_one AS dbconn_id_one, t.dbconn_id_two AS dbconn_id_two, c.description AS description, t.disposition AS disposition, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, c.duplicate_source_query AS duplicate_source_query, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, c.duplicate_target_query AS duplicate_target_query, t.duplicate_target_status AS duplicate_target_status, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, c.matched_data_query AS matched_data_query, t.matched_data_status AS matched_data_status, t.message AS message, c.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, c.only_in_src_query AS only_in_src_query, t.only_in_src_status AS only_in_src_status, c.only_in_target_query AS only_in_target_query, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, t.run_end_time AS run_end_time, t.run_start_time AS run_start_time, t.run_status AS run_status, t.source_data AS source_data, c.source_name AS source_name, c.source_parameters AS source_parameters, c.source_path AS source_path, c.source_table_name AS source_table_name, t.src_ext_end_time AS src_ext_end_time, t.src_ext_start_time AS src_ext_start_time, t.src_load_end_time AS src_load_end_time, t.src_load_start_time AS src_load_start_time, t.target_data AS target_data, c.target_name AS target_name, c.target_parameters AS target_parameters, c.target_path AS target_path, c.target_query AS target_query, c.target_table_name AS target_table_name, c.tc_compare_type AS tc_compare_type, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, c.tc_type AS tc_type, t.tgt_ext_end_time AS tgt_ext_end_time, t.tgt_ext_start_time AS tgt_ext_start_time, t.tgt_load_end_time AS tgt_load_end_time, t.tgt_load_start_time AS tgt_load_start_time, t.tp_run_id AS tp_run_id FROM t_dc_tc_run t LEFT JOIN t_dc_testcase c ON c.tc_id = t.tc_id WHERE (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_POWERBI_RUN_TESTCASE
CREATE OR REPLACE FUNCTION get_t_powerbi_run_testcase(v_tc_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.benchmark_data AS benchmark_data, NULL::timestamp AS benchmark_endtime, NULL::timestamp AS benchmark_starttime, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, t.data_diff_query AS data_diff_query, t.data_diff_status AS data_diff_status, t.differences AS differences, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, t.duplicate_source_query AS duplicate_source_query, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, t.duplicate_target_query AS duplicate_target_query, t.duplicate_target_status AS duplicate_target_status, t.end_time AS end_time, t.filters_data AS filters_data, t.ignore_data_diff AS ignore_data_diff, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, t.matched_data_query AS matched_data_query, t.matched_data_status AS matched_data_status, t.message AS message, t.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, t.only_in_src_query AS only_in_src_query, t.only_in_src_status AS only_in_src_status, t.only_in_target_query AS only_in_target_query, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, t.result_data AS result_data, t.run_status AS run_status, t.source_table_name AS source_table_name, t.start_time AS start_time, t.target_table_name AS target_table_name, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id FROM t_powerbi_tc_run t WHERE (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_REPORT_RUN_TESTCASE
CREATE OR REPLACE FUNCTION get_t_report_run_testcase(v_tc_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT COALESCE(c.access, 0) AS access, t.benchmark_data AS benchmark_data, c.end_time AS benchmark_endtime, c.start_time AS benchmark_starttime, t.bi_conn_id AS bi_conn_id, t.bi_user AS bi_user, t.catalog_benchmark_data AS catalog_benchmark_data, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, t.data_diff_query AS data_diff_query, t.data_diff_status AS data_diff_status, t.differences AS differences, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, t.duplicate_source_query AS duplicate_source_query, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, t.duplicate_target_query AS duplicate_target_query, t.duplicate_target_status AS duplicate_target_status, t.end_time AS end_time, t.filters_data AS filters_data, t.format AS format, t.ignore_data_diff AS ignore_data_diff, t.logical_benchmark_data AS logical_benchmark_data, t.logquery_differences AS logquery_differences, t.logquery_rs_data AS logquery_rs_data, t.logquery_run_status AS logquery_run_status, t.markups_data AS markups_data, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, t.matched_data_query AS matched_data_query, t.matched_data_status AS matched_data_status, t.message AS message, c.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, t.only_in_src_query AS only_in_src_query, t.only_in_src_status AS only_in_src_status, t.only_in_target_query AS only_in_target_query, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, c.parameters AS parameters, t.params_data AS params_data, t.reportxml_differences AS reportxml_differences, t.reportxml_rs_data AS reportxml_rs_data, t.reportxml_run_status AS reportxml_run_status, c.page_path AS report_path, t.result_data AS result_data, t.run_settings AS run_settings, t.run_status AS run_status, t.source_table_name AS source_table_name, t.start_time AS start_time, t.target_table_name AS target_table_name, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id FROM t_report_tc_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_STRESS_TC_RUN
CREATE OR REPLACE FUNCTION get_t_stress_tc_run(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.description AS description, t.disposition AS disposition, t.noofruns AS noofruns, t.page AS page, t.model_type AS page_model_type, t.page_path AS page_path, t.parameters AS parameter, t.tc_id AS tc_id, t.avg_time_run1 AS avg_time_run1, t.total_timeout1 AS total_timeout1, t.min_time_run1 AS min_time_run1, t.max_time_run1 AS max_time_run1, t.total_run1 AS total_run1, t.message1 AS message1, t.byte_sec1 AS byte_sec_1, t.webresponsecodes1 AS webresponse_code_1, t.login_failures_run1 AS login_failures_run1, t.avg_time_run2 AS avg_time_run2, t.total_timeout2 AS total_timeout2, t.min_time_run2 AS min_time_run2, t.max_time_run2 AS max_time_run2, t.total_run2 AS total_run2, t.message2 AS message2, t.byte_sec2 AS byte_sec_2, t.webresponsecodes2 AS webresponse_code_2, t.login_failures_run2 AS login_failures_run2, t.avg_time_run3 AS avg_time_run3, t.total_timeout3 AS total_timeout3, t.min_time_run3 AS min_time_run3, t.max_time_run3 AS max_time_run3, t.total_run3 AS total_run3, t.message3 AS message3, t.byte_sec3 AS byte_sec_3, t.webresponsecodes3 AS webresponse_code_3, t.login_failures_run3 AS login_failures_run3, t.avg_time_run4 AS avg_time_run4, t.total_timeout4 AS total_timeout4, t.min_time_run4 AS min_time_run4, t.max_time_run4 AS max_time_run4, t.total_run4 AS total_run4, t.message4 AS message4, t.byte_sec4 AS byte_sec_4, t.webresponsecodes4 AS webresponse_code_4, t.login_failures_run4 AS login_failures_run4, t.avg_time_run5 AS avg_time_run5, t.total_timeout5 AS total_timeout5, t.min_time_run5 AS min_time_run5, t.max_time_run5 AS max_time_run5, t.total_run5 AS total_run5, t.message5 AS message5, t.byte_sec5 AS byte_sec_5, t.webresponsecodes5 AS webresponse_code_5, t.login_failures_run5 AS login_failures_run5 FROM t_stress_tc_run t WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_TESTCASE_RUN
CREATE OR REPLACE FUNCTION get_t_testcase_run(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- A run's page results; the page's name, path, type, access, parameters and benchmark
  -- connection are its test case's.
  OPEN cur FOR SELECT t.bm_end_time AS benchmark_endtime, t.bm_start_time AS benchmark_starttime, t.bi_conn_id AS bi_conn_id, t.bi_user AS bi_user, COALESCE(c.conn_id, t.bi_conn_id) AS bm_bi_conn_id, COALESCE(c.user_name, t.bi_user) AS bm_bi_user, t.end_time AS end_time, t.format AS format, t.message AS message, COALESCE(c.access, 0) AS page_access, c.model_type AS page_model_type, c.page_name AS page_name, c.parameters AS page_parameter, c.page_path AS page_path, t.pdf_files AS pdf_files, c.prompt_bm_status AS prompt_bm_status, t.prompt_differences AS prompt_differences, t.prompt_rs_status AS prompt_rs_status, t.runstatus AS runstatus, t.run_type AS run_type, c.sap_report_cuid AS sap_report_cuid, t.sla_time AS sla_time, t.start_time AS start_time, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id
    FROM t_testcase_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE (v_tp_run_id IS NULL OR t.tp_run_id = v_tp_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id) ORDER BY t.tc_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_TESTCASE_RUN_LOGIN
CREATE OR REPLACE FUNCTION get_t_testcase_run_login(v_tp_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- Separate log-in rows: the runs write none (a page's log-in time is kept in its own row, read
  -- by GET_T_TESTCASE_RUN), so this answers with the columns and no rows.
  OPEN cur FOR SELECT t.bi_conn_id AS bi_conn_id, t.bi_user AS bi_user, t.disposition AS disposition, t.end_time AS end_time, t.format AS format, t.message AS message, c.model_type AS page_model_type, c.page_name AS page_name, c.page_path AS page_path, t.resultdata AS resultdata, t.runstatus AS runstatus, c.sap_report_cuid AS sap_report_cuid, t.sla_time AS sla_time, t.start_time AS start_time, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id, t.tp_run_id AS tp_run_id
    FROM t_testcase_run t LEFT JOIN t_testcase c ON c.tc_id = t.tc_id WHERE false;
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_TESTPLAN_RUN
CREATE OR REPLACE FUNCTION get_t_testplan_run(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.alm_message AS alm_message, t.alm_run_id AS alm_run_id, t.alm_status AS alm_status, t.error_tc AS error_tc, t.failed_tc AS failed_tc, t.run_user AS run_user, t.settings AS settings, t.status AS status, t.success_tc AS success_tc, t.timeout_tc AS timeout_tc, t.total_tc AS total_tc, t.tp_id AS tp_id, t.tp_name AS tp_name, t.tp_runtime AS tp_runtime, t.tp_run_id AS tp_run_id, t.tp_type AS tp_type FROM t_testplan_run t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_TESTPLAN_STATUS_RUN
CREATE OR REPLACE FUNCTION get_t_testplan_status_run(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- Each plan run's web responses counted by run (1, 2 …) and status code, at the plan run's time.
  OPEN cur FOR SELECT r.tp_runtime AS tp_runtime, w.runid AS tp_run_id, w.statuscode AS tp_status_code, count(*) AS tp_status_count
    FROM t_web_response_detail w JOIN t_testplan_run r ON r.tp_run_id = w.testplanrunid WHERE (v_tp_id IS NULL OR w.testplanid = v_tp_id)
    GROUP BY w.testplanrunid, r.tp_runtime, w.runid, w.statuscode;
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_TRAIL
CREATE OR REPLACE FUNCTION get_t_trail()
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.end_time AS end_time, t.haslickey AS haslickey, t.id AS id, t.name AS name, t.start_time AS start_time FROM t_trail t WHERE true;
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_UPGRADE_RUN_TESTCASE
CREATE OR REPLACE FUNCTION get_t_upgrade_run_testcase(v_tc_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.compare_rows_count AS compare_rows_count, t.conn_one_id AS conn_one_id, t.conn_two_id AS conn_two_id, t.dashboard AS dashboard, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, t.data_diff_query AS data_diff_query, t.data_diff_status AS data_diff_status, t.differences AS differences, t.differences_data AS differences_data, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, t.duplicate_source_query AS duplicate_source_query, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, t.duplicate_target_query AS duplicate_target_query, t.duplicate_target_status AS duplicate_target_status, t.format AS format, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, t.matched_data_query AS matched_data_query, t.matched_data_status AS matched_data_status, c.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, t.only_in_src_query AS only_in_src_query, t.only_in_src_status AS only_in_src_status, t.only_in_target_query AS only_in_target_query, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, t.page AS page, t.parameters AS parameter, t.post_end_time AS post_end_time, t.post_error AS post_error, t.post_filters_data AS post_filters_data, t.post_markups_data AS post_markups_data, t.post_params_data AS post_params_data, t.post_data AS post_result_data, t.post_start_time AS post_start_time, t.post_status AS post_status, t.pre_end_time AS pre_end_time, t.pre_error AS pre_error, t.pre_filters_data AS pre_filters_data, t.pre_markups_data AS pre_markups_data, t.pre_params_data AS pre_params_data, t.pre_data AS pre_result_data, t.pre_start_time AS pre_start_time, t.pre_status AS pre_status, t.report_path AS report_path, t.runstatus AS runstatus, t.run_settings AS run_settings, t.source_table_name AS source_table_name, t.target_table_name AS target_table_name, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id FROM t_upgrade_tc_run t LEFT JOIN t_upgrade_testcase c ON c.tc_id = t.tc_id WHERE (v_tc_run_id IS NULL OR t.tc_run_id = v_tc_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_T_WEB_RESPONSE_DETAILS
CREATE OR REPLACE FUNCTION get_t_web_response_details(v_testplanid integer, v_testcaseid integer, v_testplanrunid integer, v_runid integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_web_response_detail t WHERE (v_testplanid IS NULL OR t.testplanid = v_testplanid) AND (v_testcaseid IS NULL OR t.testcaseid = v_testcaseid) AND (v_testplanrunid IS NULL OR t.testplanrunid = v_testplanrunid) AND (v_runid IS NULL OR t.runid = v_runid);
  RETURN cur;
END;
$$;
-- DDL for Function GET_UPGRADE_CHARTS_DATA
CREATE OR REPLACE FUNCTION get_upgrade_charts_data(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  -- One point per run of the plan and status of its report pairs: how many pairs ended so.
  OPEN cur FOR SELECT r.tp_run_id AS tp_run_id, r.tp_runtime AS tp_runtime, c.runstatus AS run_status, count(*) AS status_count
    FROM t_testplan_run r JOIN t_upgrade_tc_run c ON c.tp_run_id = r.tp_run_id WHERE r.tp_id = v_tp_id
    GROUP BY r.tp_run_id, r.tp_runtime, c.runstatus ORDER BY r.tp_run_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_UPGRADE_TC_RUNS
CREATE OR REPLACE FUNCTION get_upgrade_tc_runs(v_run_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.compare_rows_count AS compare_rows_count, t.conn_one_id AS conn_one_id, t.conn_two_id AS conn_two_id, t.dashboard AS dashboard, t.data_diff_cnt AS data_diff_cnt, t.data_diff_data AS data_diff_data, t.data_diff_status AS data_diff_status, c.data_resultset AS data_resultset, t.duplicate_source_cnt AS duplicate_source_cnt, t.duplicate_source_data AS duplicate_source_data, t.duplicate_source_status AS duplicate_source_status, t.duplicate_target_cnt AS duplicate_target_cnt, t.duplicate_target_data AS duplicate_target_data, t.duplicate_target_status AS duplicate_target_status, t.format AS format, t.matched_data AS matched_data, t.matched_data_cnt AS matched_data_cnt, t.matched_data_status AS matched_data_status, t.message AS message, c.model_type AS model_type, t.only_in_src_cnt AS only_in_src_cnt, t.only_in_src_data AS only_in_src_data, t.only_in_src_status AS only_in_src_status, t.only_in_tgt_cnt AS only_in_tgt_cnt, t.only_in_tgt_data AS only_in_tgt_data, t.only_in_tgt_status AS only_in_tgt_status, t.page AS page, t.parent_runid AS parent_runid, t.post_end_time AS post_end_time, t.post_error AS post_error, t.post_start_time AS post_start_time, t.post_status AS post_status, t.pre_end_time AS pre_end_time, t.pre_error AS pre_error, t.pre_start_time AS pre_start_time, t.pre_status AS pre_status, c.refresh_reportdata AS refresh_reportdata, t.report_path AS report_path, t.source_table_name AS source_table_name, t.target_table_name AS target_table_name, t.tc_id AS tc_id, t.tc_run_id AS tc_run_id FROM t_upgrade_tc_run t LEFT JOIN t_upgrade_testcase c ON c.tc_id = t.tc_id WHERE (v_run_id IS NULL OR t.tp_run_id = v_run_id) AND (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_UPGRADE_TESTCASES
CREATE OR REPLACE FUNCTION get_upgrade_testcases(v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.conn_one_id AS conn_one_id, t.conn_one_user AS conn_one_user, t.conn_two_id AS conn_two_id, t.conn_two_user AS conn_two_user, t.dashboard AS dashboard, t.data_resultset AS data_resultset, t.format AS format, t.message AS message, t.model_type AS model_type, t.name AS name, t.page_name AS page_name, t.parent_id AS parent_id, t.project_id AS project_id, t.refresh_reportdata AS refresh_reportdata, t.report_path AS report_path, t.status AS report_status, t.sap_report_cuid AS sap_report_cuid, t.site_id AS site_id, t.tab_content_url AS tab_content_url, t.tab_user_id AS tab_user_id, t.tc_id AS tc_id, t.view_id AS view_id, t.workbook_id AS workbook_id FROM t_upgrade_testcase t WHERE (v_tp_id IS NULL OR t.tp_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function GET_USER_GROUPS
CREATE OR REPLACE FUNCTION get_user_groups(v_user_id integer, v_user_name text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.group_id AS v_group_id, t.group_name AS v_group_name FROM t_mapping_usergroups t WHERE (v_user_id IS NULL OR t.user_id = v_user_id) AND (v_user_name IS NULL OR upper(COALESCE(t.user_name, t.username)) = upper(v_user_name));
  RETURN cur;
END;
$$;
-- DDL for Function GET_WORKSHEET_JOB_COL_DATA
CREATE OR REPLACE FUNCTION get_worksheet_job_col_data(v_task_id text, v_tc_id integer, v_tp_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
#variable_conflict use_column
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.* FROM t_worksheet_job_col_data t WHERE (v_task_id IS NULL OR t.task_id = v_task_id) AND (v_tc_id IS NULL OR t.tc_id = v_tc_id) AND (v_tp_id IS NULL OR t.testplan_id = v_tp_id);
  RETURN cur;
END;
$$;
-- DDL for Function INSERT_ALM_CONNECTIONS
CREATE OR REPLACE FUNCTION insert_alm_connections(INOUT v_id integer, v_host text, v_protocol text, v_portnumber integer, v_username text, v_password text, v_domain text, v_project text, v_name text, v_created_by integer, v_updated_by integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_alm_connection (id, host, protocol, portnumber, username, password, domain, project, name, created_by, updated_by) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_alm_connection','id'))), v_host, v_protocol, v_portnumber, v_username, v_password, v_domain, v_project, v_name, v_created_by, v_updated_by) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_AUDIT
CREATE OR REPLACE FUNCTION insert_audit(v_event_type text, v_user_id integer, v_tp_id integer, v_run_status text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_audit (event_type, user_id, tp_id, run_status) VALUES (v_event_type, v_user_id, v_tp_id, v_run_status);
END;
$$;
-- DDL for Function INSERT_BICONNECTIONS
CREATE OR REPLACE FUNCTION insert_biconnections(v_name text, v_url text, v_impersonateuser text, v_isimpersonate integer, v_repositoryname text, v_mapping text, INOUT v_id integer, v_version text, v_actasuser text, v_isactas integer, v_con_type integer, v_sso_url text, v_bi_soft_type integer, v_sel_scripts bytea, v_sap_auth_type integer, v_bi_namespace text, v_sap_rest_url text, v_sap_sdk_type integer, v_obiee_service_ver integer, v_project text, v_port text, v_basic_username text, v_basic_password text, v_ms_auth_type integer, v_sso_cred_type integer, v_sso_username text, v_sso_password text, v_accesslevels text, v_settings text, v_application_id text, v_application_secret text, v_access_token text, v_token_expireson timestamp, v_token_cache bytea, v_token_duration integer, v_tenant_id text, v_app_type text, v_auth_type text, v_user_name text, v_password text, v_usepassword_vault integer, v_password_vaultid integer, v_vault_password text, v_useaccesstoken_tableau integer, v_useloginvalues integer, v_bi_sites text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_bi_connections (id, name, url, impersonateuser, isimpersonate, repositoryname, mapping, version, actasuser, isactas, con_type, sso_url, bi_soft_type, sel_scripts, sap_auth_type, bi_namespace, sap_rest_url, sap_sdk_type, obiee_service_ver, project, port, basic_username, basic_password, ms_auth_type, sso_cred_type, sso_username, sso_password, accesslevels, settings, application_id, application_secret, access_token, token_expireson, token_cache, token_duration, tenant_id, app_type, auth_type, user_name, password, usepassword_vault, password_vaultid, vault_password, useaccesstoken_tableau, useloginvalues, bi_sites) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_bi_connections','id'))), v_name, v_url, v_impersonateuser, v_isimpersonate, v_repositoryname, v_mapping, v_version, v_actasuser, v_isactas, v_con_type, v_sso_url, v_bi_soft_type, v_sel_scripts, v_sap_auth_type, v_bi_namespace, v_sap_rest_url, v_sap_sdk_type, v_obiee_service_ver, v_project, v_port, v_basic_username, v_basic_password, v_ms_auth_type, v_sso_cred_type, v_sso_username, v_sso_password, v_accesslevels, v_settings, v_application_id, v_application_secret, v_access_token, v_token_expireson, v_token_cache, v_token_duration, v_tenant_id, v_app_type, v_auth_type, v_user_name, v_password, v_usepassword_vault, v_password_vaultid, v_vault_password, v_useaccesstoken_tableau, v_useloginvalues, v_bi_sites) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_BI_CATALOG
CREATE OR REPLACE FUNCTION insert_bi_catalog(v_bi_conn_id integer, INOUT v_catalog_id integer, v_bi_catalog_prj1 bytea, v_bi_catalog_prj2 bytea, v_bi_catalog_wrk1 bytea, v_bi_catalog_wrk2 bytea, v_bi_catalog_wrk3 bytea, v_bi_catalog_view1 bytea, v_bi_catalog_view2 bytea, v_bi_catalog_view3 bytea, v_bi_catalog_subprj bytea, v_bi_conn_user text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_bi_catalog (catalog_id, bi_conn_id, bi_catalog_prj1, bi_catalog_prj2, bi_catalog_wrk1, bi_catalog_wrk2, bi_catalog_wrk3, bi_catalog_view1, bi_catalog_view2, bi_catalog_view3, bi_catalog_subprj, bi_conn_user) VALUES (COALESCE(NULLIF(v_catalog_id,0),nextval(pg_get_serial_sequence('t_bi_catalog','catalog_id'))), v_bi_conn_id, v_bi_catalog_prj1, v_bi_catalog_prj2, v_bi_catalog_wrk1, v_bi_catalog_wrk2, v_bi_catalog_wrk3, v_bi_catalog_view1, v_bi_catalog_view2, v_bi_catalog_view3, v_bi_catalog_subprj, v_bi_conn_user) RETURNING catalog_id INTO v_catalog_id;
END;
$$;
-- DDL for Function INSERT_BI_FAVOURITES
CREATE OR REPLACE FUNCTION insert_bi_favourites(INOUT v_fav_id integer, v_bi_conn_id integer, v_user_id integer, v_favourites bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_bi_favourite (fav_id, bi_conn_id, user_id, favourites) VALUES (COALESCE(NULLIF(v_fav_id,0),nextval(pg_get_serial_sequence('t_bi_favourite','fav_id'))), v_bi_conn_id, v_user_id, v_favourites) RETURNING fav_id INTO v_fav_id;
END;
$$;
-- DDL for Function INSERT_CONN_GROUP_MAPPING
CREATE OR REPLACE FUNCTION insert_conn_group_mapping(v_connection_name text, v_connection_mapping text, v_group_id integer, v_group_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_mapping_connection_groups (connection_name, connection_mapping, group_id, group_name) VALUES (v_connection_name, v_connection_mapping, v_group_id, v_group_name);
END;
$$;
-- DDL for Function INSERT_DB_CONNECTIONS
CREATE OR REPLACE FUNCTION insert_db_connections(v_biconn_id integer, v_name text, v_path text, v_user_name text, v_password text, v_host text, v_port integer, v_sid text, v_service_name text, v_database text, v_db_type integer, v_driver_type integer, v_sqlserver_auth_type integer, INOUT v_id integer, v_isusagetracking integer, v_dsn text, v_driver text, v_driver_path text, v_owner_name text, v_ssl_mode text, v_is_workschema text, v_is_etl text, v_etl_userid integer, v_etl_containerid integer, v_etl_username text, v_etl_password text, v_etl_serverurl text, v_etl_jdbcurl text, v_additional_parameters text, v_usepassword_vault integer, v_password_vaultid integer, v_vault_password text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_db_connection (id, biconn_id, name, path, user_name, password, host, port, sid, service_name, database, db_type, driver_type, sqlserver_auth_type, isusagetracking, dsn, driver, driver_path, owner_name, ssl_mode, is_workschema, is_etl, etl_userid, etl_containerid, etl_username, etl_password, etl_serverurl, etl_jdbcurl, additional_parameters, usepassword_vault, password_vaultid, vault_password) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_db_connection','id'))), v_biconn_id, v_name, v_path, v_user_name, v_password, v_host, v_port, v_sid, v_service_name, v_database, v_db_type, v_driver_type, v_sqlserver_auth_type, v_isusagetracking, v_dsn, v_driver, v_driver_path, v_owner_name, v_ssl_mode, v_is_workschema, v_is_etl, v_etl_userid, v_etl_containerid, v_etl_username, v_etl_password, v_etl_serverurl, v_etl_jdbcurl, v_additional_parameters, v_usepassword_vault, v_password_vaultid, v_vault_password) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_DC_TC_RUN
DROP FUNCTION IF EXISTS insert_dc_tc_run(integer, integer, text, integer, integer, text, integer, text, integer, integer, text, integer, bytea, bytea, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, bytea, bytea, bytea, bytea, bytea, bytea, bytea, text, text, text);
CREATE OR REPLACE FUNCTION insert_dc_tc_run(v_tp_id integer, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_biconn_id_one integer, v_biconn_id_one_user text, v_biconn_id_two integer, v_biconn_id_two_user text, v_dbconn_id_one integer, v_dbconn_id_two integer, v_format text, v_run_status integer, v_message bytea, v_run_settings bytea, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_src_ext_start_time timestamp, v_src_ext_end_time timestamp, v_tgt_ext_start_time timestamp, v_tgt_ext_end_time timestamp, v_src_load_start_time timestamp, v_src_load_end_time timestamp, v_tgt_load_start_time timestamp, OUT v_tc_run_id integer, v_tgt_load_end_time timestamp, v_run_start_time timestamp, v_run_end_time timestamp, v_compare_start_time timestamp, v_compare_end_time timestamp, v_disposition bytea, v_source_markups_data bytea, v_target_markups_data bytea, v_source_filters_data bytea, v_target_filters_data bytea, v_source_params_data bytea, v_target_params_data bytea, v_source_data bytea, v_target_data bytea, v_etl_testcase_run_details text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_dc_tc_run (tc_run_id, tp_id, tc_id, tp_name, tp_run_id, biconn_id_one, biconn_id_one_user, biconn_id_two, biconn_id_two_user, dbconn_id_one, dbconn_id_two, format, run_status, message, run_settings, only_in_src_status, only_in_src_cnt, only_in_src_data, only_in_tgt_status, only_in_tgt_cnt, only_in_tgt_data, data_diff_status, data_diff_cnt, data_diff_data, matched_data_status, matched_data_cnt, matched_data, duplicate_source_status, duplicate_source_cnt, duplicate_source_data, duplicate_target_status, duplicate_target_cnt, duplicate_target_data, src_ext_start_time, src_ext_end_time, tgt_ext_start_time, tgt_ext_end_time, src_load_start_time, src_load_end_time, tgt_load_start_time, tgt_load_end_time, run_start_time, run_end_time, compare_start_time, compare_end_time, disposition, source_markups_data, target_markups_data, source_filters_data, target_filters_data, source_params_data, target_params_data, source_data, target_data, etl_testcase_run_details) VALUES (nextval(pg_get_serial_sequence('t_dc_tc_run','tc_run_id')), v_tp_id, v_tc_id, v_tp_name, v_tp_run_id, v_biconn_id_one, v_biconn_id_one_user, v_biconn_id_two, v_biconn_id_two_user, v_dbconn_id_one, v_dbconn_id_two, v_format, v_run_status, v_message, v_run_settings, v_only_in_src_status, v_only_in_src_cnt, v_only_in_src_data, v_only_in_tgt_status, v_only_in_tgt_cnt, v_only_in_tgt_data, v_data_diff_status, v_data_diff_cnt, v_data_diff_data, v_matched_data_status, v_matched_data_cnt, v_matched_data, v_duplicate_source_status, v_duplicate_source_cnt, v_duplicate_source_data, v_duplicate_target_status, v_duplicate_target_cnt, v_duplicate_target_data, v_src_ext_start_time, v_src_ext_end_time, v_tgt_ext_start_time, v_tgt_ext_end_time, v_src_load_start_time, v_src_load_end_time, v_tgt_load_start_time, v_tgt_load_end_time, v_run_start_time, v_run_end_time, v_compare_start_time, v_compare_end_time, v_disposition, v_source_markups_data, v_target_markups_data, v_source_filters_data, v_target_filters_data, v_source_params_data, v_target_params_data, v_source_data, v_target_data, v_etl_testcase_run_details) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_DC_TESTCASES
DROP FUNCTION IF EXISTS insert_dc_testcases(integer, integer, integer, text, integer, text, integer, integer, text, text, text, text, text, bytea, bytea, text, text, text, integer, text, text, text, timestamp, timestamp, bytea, bytea, text, text, text, text, text, bytea, bytea, bytea, bytea, text, text, text, integer, text, text, text, text, timestamp, timestamp, integer, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, timestamp, timestamp, text, text, bytea, text, bytea, bytea, bytea, bytea, bytea, bytea, bytea, integer, integer, text, text, text, text, text, integer, text, integer, text, text, text, text, text, bytea, bytea);
CREATE OR REPLACE FUNCTION insert_dc_testcases(INOUT v_tc_id integer, v_testplan_id integer, v_biconn_id_one integer, v_biconn_id_one_user text, v_biconn_id_two integer, v_biconn_id_two_user text, v_dbconn_id_one integer, v_dbconn_id_two integer, v_tc_type text, v_tc_compare_type text, v_source_name text, v_source_path text, v_source_data bytea, v_source_parameters bytea, v_source_ddl bytea, v_source_sap_report_cuid text, v_source_project_id text, v_source_workbook_id text, v_source_tab_user_id text, v_source_view_id text, v_source_tb_content_url text, v_source_site_id text, v_source_start_time timestamp, v_source_end_time timestamp, v_source_columns bytea, v_source_columns_main bytea, v_target_name text, v_target_path text, v_target_data bytea, v_target_table_name text, v_source_table_name text, v_target_parameters bytea, v_target_query bytea, v_target_datatypes bytea, v_target_ddl bytea, v_target_sap_report_cuid text, v_target_project_id text, v_target_workbook_id text, v_target_tab_user_id text, v_target_view_id text, v_target_tb_content_url text, v_target_site_id text, v_format text, v_target_start_time timestamp, v_target_end_time timestamp, v_status integer, v_mapping bytea, v_target_columns bytea, v_target_columns_main bytea, v_source_query_builder bytea, v_target_query_builder bytea, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_created_date timestamp, v_modified_date timestamp, v_owner_created text, v_owner_updated text, v_message bytea, v_model_type text, v_description bytea, v_source_markups_data bytea, v_target_markups_data bytea, v_source_filters_data bytea, v_target_filters_data bytea, v_source_params_data bytea, v_target_params_data bytea, v_refresh_source_reportdata integer, v_refresh_target_reportdata integer, v_data_resultset text, v_sourcebookmarkdata text, v_targetbookmarkdata text, v_targetbookmarkdisplayname text, v_sourcebookmarkdisplayname text, v_source_rls_model_id integer, v_source_rls_user_roles text, v_target_rls_model_id integer, v_target_rls_user_roles text, v_source_dataset_id text, v_target_dataset_id text, v_target_pagenames text, v_source_pagenames text, v_source_cordinates bytea, v_target_cordinates bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_dc_testcase (tc_id, testplan_id, biconn_id_one, biconn_id_one_user, biconn_id_two, biconn_id_two_user, dbconn_id_one, dbconn_id_two, tc_type, tc_compare_type, source_name, source_path, source_data, source_parameters, source_ddl, source_sap_report_cuid, source_project_id, source_workbook_id, source_tab_user_id, source_view_id, source_tb_content_url, source_site_id, source_start_time, source_end_time, source_columns, source_columns_main, target_name, target_path, target_data, target_table_name, source_table_name, target_parameters, target_query, target_datatypes, target_ddl, target_sap_report_cuid, target_project_id, target_workbook_id, target_tab_user_id, target_view_id, target_tb_content_url, target_site_id, format, target_start_time, target_end_time, status, mapping, target_columns, target_columns_main, source_query_builder, target_query_builder, only_in_src_query, only_in_target_query, data_diff_query, matched_data_query, duplicate_source_query, duplicate_target_query, created_date, modified_date, owner_created, owner_updated, message, model_type, description, source_markups_data, target_markups_data, source_filters_data, target_filters_data, source_params_data, target_params_data, refresh_source_reportdata, refresh_target_reportdata, data_resultset, sourcebookmarkdata, targetbookmarkdata, targetbookmarkdisplayname, sourcebookmarkdisplayname, source_rls_model_id, source_rls_user_roles, target_rls_model_id, target_rls_user_roles, source_dataset_id, target_dataset_id, target_pagenames, source_pagenames, source_cordinates, target_cordinates) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_dc_testcase','tc_id'))), v_testplan_id, v_biconn_id_one, v_biconn_id_one_user, v_biconn_id_two, v_biconn_id_two_user, v_dbconn_id_one, v_dbconn_id_two, v_tc_type, v_tc_compare_type, v_source_name, v_source_path, v_source_data, v_source_parameters, v_source_ddl, v_source_sap_report_cuid, v_source_project_id, v_source_workbook_id, v_source_tab_user_id, v_source_view_id, v_source_tb_content_url, v_source_site_id, v_source_start_time, v_source_end_time, v_source_columns, v_source_columns_main, v_target_name, v_target_path, v_target_data, v_target_table_name, v_source_table_name, v_target_parameters, v_target_query, v_target_datatypes, v_target_ddl, v_target_sap_report_cuid, v_target_project_id, v_target_workbook_id, v_target_tab_user_id, v_target_view_id, v_target_tb_content_url, v_target_site_id, v_format, v_target_start_time, v_target_end_time, v_status, v_mapping, v_target_columns, v_target_columns_main, v_source_query_builder, v_target_query_builder, v_only_in_src_query, v_only_in_target_query, v_data_diff_query, v_matched_data_query, v_duplicate_source_query, v_duplicate_target_query, v_created_date, v_modified_date, v_owner_created, v_owner_updated, v_message, v_model_type, v_description, v_source_markups_data, v_target_markups_data, v_source_filters_data, v_target_filters_data, v_source_params_data, v_target_params_data, v_refresh_source_reportdata, v_refresh_target_reportdata, v_data_resultset, v_sourcebookmarkdata, v_targetbookmarkdata, v_targetbookmarkdisplayname, v_sourcebookmarkdisplayname, v_source_rls_model_id, v_source_rls_user_roles, v_target_rls_model_id, v_target_rls_user_roles, v_source_dataset_id, v_target_dataset_id, v_target_pagenames, v_source_pagenames, v_source_cordinates, v_target_cordinates) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_EMAIL_TEMPLATES
CREATE OR REPLACE FUNCTION insert_email_templates(INOUT v_id integer, v_tp_type integer, v_email_template text, v_summary_template text, v_sub_template text, v_sub_fail_template text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_email_template (id, tp_type, email_template, summary_template, sub_template, sub_fail_template) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_email_template','id'))), v_tp_type, v_email_template, v_summary_template, v_sub_template, v_sub_fail_template) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_FT_DATA_RULERUN_DETAILS
CREATE OR REPLACE FUNCTION insert_ft_data_rulerun_details(v_rule_id integer, v_job_run_id integer, v_task_run_id integer, v_tc_id integer, v_tc_run_id integer, v_testplan_id integer, v_tp_run_id integer, v_rule_name text, v_rule_desc text, v_rule_data text, v_column_name text, v_total_count integer, v_failed_count integer, v_total_query text, v_total_count_query text, v_failed_count_query text, v_percentage_failed text, v_err_results text, v_status text, v_start_time timestamp, v_end_time timestamp, v_message text, v_run_duration text, INOUT v_rule_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ft_data_rulerun_detail (rule_run_id, rule_id, job_run_id, task_run_id, tc_id, tc_run_id, testplan_id, tp_run_id, rule_name, rule_desc, rule_data, column_name, total_count, failed_count, total_query, total_count_query, failed_count_query, percentage_failed, err_results, status, start_time, end_time, message, run_duration) VALUES (COALESCE(NULLIF(v_rule_run_id,0),nextval(pg_get_serial_sequence('t_ft_data_rulerun_detail','rule_run_id'))), v_rule_id, v_job_run_id, v_task_run_id, v_tc_id, v_tc_run_id, v_testplan_id, v_tp_run_id, v_rule_name, v_rule_desc, v_rule_data, v_column_name, v_total_count, v_failed_count, v_total_query, v_total_count_query, v_failed_count_query, v_percentage_failed, v_err_results, v_status, v_start_time, v_end_time, v_message, v_run_duration) RETURNING rule_run_id INTO v_rule_run_id;
END;
$$;
-- DDL for Function INSERT_FT_JOB_RUN_DETAILS
DROP FUNCTION IF EXISTS insert_ft_job_run_details(integer, integer, integer, integer, integer, integer, integer, text, bytea, bytea, integer, timestamp, timestamp, text, integer);
CREATE OR REPLACE FUNCTION insert_ft_job_run_details(v_job_id text, v_task_id text, v_task_run_id integer, v_tc_run_id integer, v_tp_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_bm_data bytea, v_run_data bytea, v_runstatus integer, v_start_time timestamp, v_end_time timestamp, v_message text, INOUT v_job_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ft_job_run_detail (job_run_id, job_id, task_id, task_run_id, tc_run_id, tp_id, tp_run_id, bi_conn_id, bi_user, bm_data, run_data, runstatus, start_time, end_time, message) VALUES (COALESCE(NULLIF(v_job_run_id,0),nextval(pg_get_serial_sequence('t_ft_job_run_detail','job_run_id'))), v_job_id, v_task_id, v_task_run_id, v_tc_run_id, v_tp_id, v_tp_run_id, v_bi_conn_id, v_bi_user, v_bm_data, v_run_data, v_runstatus, v_start_time, v_end_time, v_message) RETURNING job_run_id INTO v_job_run_id;
END;
$$;
-- DDL for Function INSERT_FT_TASK_RUN_DETAILS
DROP FUNCTION IF EXISTS insert_ft_task_run_details(integer, integer, integer, integer, integer, integer, text, integer, timestamp, timestamp, text, integer);
CREATE OR REPLACE FUNCTION insert_ft_task_run_details(v_task_id text, v_tc_id integer, v_tc_run_id integer, v_tp_run_id integer, v_tp_id integer, v_bi_conn_id integer, v_bi_user text, v_runstatus integer, v_start_time timestamp, v_end_time timestamp, v_message text, INOUT v_task_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ft_task_run_detail (task_run_id, task_id, tc_id, tc_run_id, tp_run_id, tp_id, bi_conn_id, bi_user, runstatus, start_time, end_time, message) VALUES (COALESCE(NULLIF(v_task_run_id,0),nextval(pg_get_serial_sequence('t_ft_task_run_detail','task_run_id'))), v_task_id, v_tc_id, v_tc_run_id, v_tp_run_id, v_tp_id, v_bi_conn_id, v_bi_user, v_runstatus, v_start_time, v_end_time, v_message) RETURNING task_run_id INTO v_task_run_id;
END;
$$;
-- DDL for Function INSERT_FT_TESTCASE_RUN
CREATE OR REPLACE FUNCTION insert_ft_testcase_run(v_tp_id integer, v_bi_conn_id integer, v_bi_user text, v_runstatus integer, v_start_time timestamp, v_end_time timestamp, v_message text, v_tc_id integer, v_tp_run_id integer, INOUT v_tc_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ft_testcase_run (tc_run_id, tp_id, bi_conn_id, bi_user, runstatus, start_time, end_time, message, tc_id, tp_run_id) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_ft_testcase_run','tc_run_id'))), v_tp_id, v_bi_conn_id, v_bi_user, v_runstatus, v_start_time, v_end_time, v_message, v_tc_id, v_tp_run_id) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_FUNCTIONAL_TESTCASE
CREATE OR REPLACE FUNCTION insert_functional_testcase(v_tp_id integer, v_tp_name text, v_conn_id integer, v_conn_user text, v_diagramxml text, v_description text, v_tcjson text, OUT v_tc_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_functional_testcase (tc_id, tp_id, tp_name, conn_id, conn_user, diagramxml, description, tcjson) VALUES (nextval(pg_get_serial_sequence('t_functional_testcase','tc_id')), v_tp_id, v_tp_name, v_conn_id, v_conn_user, v_diagramxml, v_description, v_tcjson) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_GROUPS
CREATE OR REPLACE FUNCTION insert_groups(v_group_name text, INOUT v_group_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_groups (group_id, group_name) VALUES (COALESCE(NULLIF(v_group_id,0),nextval(pg_get_serial_sequence('t_groups','group_id'))), v_group_name) RETURNING group_id INTO v_group_id;
END;
$$;
-- DDL for Function INSERT_LDAP_CONNECTIONS
CREATE OR REPLACE FUNCTION insert_ldap_connections(INOUT v_id integer, v_host text, v_portnumber integer, v_authtype integer, v_username text, v_password text, v_basedn text, v_userdn text, v_name text, v_created_by integer, v_updated_by integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ldap_connection (id, host, portnumber, authtype, username, password, basedn, userdn, name, created_by, updated_by) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_ldap_connection','id'))), v_host, v_portnumber, v_authtype, v_username, v_password, v_basedn, v_userdn, v_name, v_created_by, v_updated_by) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_LOGIN_USERS
CREATE OR REPLACE FUNCTION insert_login_users(v_user_name text, v_password text, v_is_admin text, v_is_locked text, v_full_name text, v_mail_address text, v_is_ldap text, v_ldap_id integer, v_is_reporting_user text, INOUT v_user_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_login_users (user_id, user_name, password, is_admin, is_locked, full_name, mail_address, is_ldap_user, ldap_con_id, is_reporting_user) VALUES (COALESCE(NULLIF(v_user_id,0),nextval(pg_get_serial_sequence('t_login_users','user_id'))), v_user_name, v_password, v_is_admin, v_is_locked, v_full_name, v_mail_address, v_is_ldap, v_ldap_id, v_is_reporting_user) RETURNING user_id INTO v_user_id;
END;
$$;
-- DDL for Function INSERT_METADATA_MODEL
CREATE OR REPLACE FUNCTION insert_metadata_model(INOUT v_id integer, v_xml bytea, v_name text, v_tables text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_metadata_model (id, xml, name, tables, created_date, updated_date, created_by, updated_by) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_metadata_model','id'))), v_xml, v_name, v_tables, v_created_date, v_updated_date, v_created_by, v_updated_by) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_METADATA_RULES
CREATE OR REPLACE FUNCTION insert_metadata_rules(INOUT v_rule_id integer, v_rule_guid text, v_rule_name text, v_description text, v_is_active text, v_is_custom text, v_non_complaint_ex bytea, v_complaint_ex bytea, v_estimated_fix_time integer, v_created_date timestamp, v_updated_date timestamp, v_rule_type text, v_rule_severity text, v_rule_tag text, v_rule_query bytea, v_rule_model integer, v_rule_bi_tool text, v_rule_bi_obj_type text, v_created_by text, v_updated_by text, v_rule_failure_type text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_metadata_rule (rule_id, rule_guid, rule_name, description, is_active, is_custom, non_complaint_ex, complaint_ex, estimated_fix_time, created_date, updated_date, rule_type, rule_severity, rule_tag, rule_query, rule_model, rule_bi_tool, rule_bi_obj_type, created_by, updated_by, rule_failure_type) VALUES (COALESCE(NULLIF(v_rule_id,0),nextval(pg_get_serial_sequence('t_metadata_rule','rule_id'))), NULLIF(v_rule_guid,'')::integer, v_rule_name, v_description, v_is_active, v_is_custom, v_non_complaint_ex, v_complaint_ex, v_estimated_fix_time, v_created_date, v_updated_date, v_rule_type, v_rule_severity, v_rule_tag, v_rule_query, v_rule_model, v_rule_bi_tool, v_rule_bi_obj_type, v_created_by, v_updated_by, v_rule_failure_type) RETURNING rule_id INTO v_rule_id;
END;
$$;
-- DDL for Function INSERT_METADATA_VIEWS
CREATE OR REPLACE FUNCTION insert_metadata_views(v_view_guid text, v_view_name text, v_created_date timestamp, v_updated_date timestamp, v_query_sql bytea, v_bi_tool text, v_base_xmlpath text, v_sample_content text, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_metadata_view (view_guid, view_name, created_date, updated_date, query_sql, bi_tool, base_xml_path, sample_content, created_by, updated_by) VALUES (v_view_guid::integer, v_view_name, v_created_date, v_updated_date, v_query_sql, v_bi_tool, v_base_xmlpath, v_sample_content, v_created_by, v_updated_by);
END;
$$;
-- DDL for Function INSERT_PBI_BOOKMARKS
CREATE OR REPLACE FUNCTION insert_pbi_bookmarks(v_testcase_id integer, v_testcase_run_id integer, v_parent_bookmark_id integer, v_name text, v_display_name text, v_options_json text, v_bookmark_filters_json text, v_active_section text, v_sections_filters_json text, v_visualcontainers_json text, OUT v_bookmark_id text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_pbi_bookmark (testcase_id, testcase_run_id, parent_bookmark_id, name, display_name, options_json, bookmark_filters_json, active_section, sections_filters_json, visualcontainers_json) VALUES (v_testcase_id, v_testcase_run_id::integer, v_parent_bookmark_id, v_name, v_display_name, v_options_json, v_bookmark_filters_json, v_active_section, v_sections_filters_json, v_visualcontainers_json) RETURNING bookmark_id INTO v_bookmark_id;
END;
$$;
-- DDL for Function INSERT_PBI_PAGES
CREATE OR REPLACE FUNCTION insert_pbi_pages(v_testcase_id integer, v_testcase_run_id integer, v_page_obj_id text, v_page_name text, v_page_displayname text, v_page_json text, v_filters_json text, INOUT v_page_id integer, v_config_json text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_pbi_page (page_id, testcase_id, testcase_run_id, page_obj_id, page_name, page_displayname, page_json, filters_json, config_json) VALUES (COALESCE(NULLIF(v_page_id,0),nextval(pg_get_serial_sequence('t_pbi_page','page_id'))), v_testcase_id, v_testcase_run_id::integer, v_page_obj_id, v_page_name, v_page_displayname, v_page_json, v_filters_json, v_config_json) RETURNING page_id INTO v_page_id;
END;
$$;
-- DDL for Function INSERT_PBI_VISUALS
CREATE OR REPLACE FUNCTION insert_pbi_visuals(v_testcase_id integer, v_testcase_run_id integer, v_page_obj_id text, v_filters_json text, v_config_json text, v_query_json text, v_page_id integer, v_datatransform_json text, OUT v_visual_id text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_pbi_visual (testcase_id, testcase_run_id, page_obj_id, filters_json, config_json, query_json, page_id, datatransform_json) VALUES (v_testcase_id, v_testcase_run_id::integer, v_page_obj_id, v_filters_json, v_config_json, v_query_json, v_page_id, v_datatransform_json) RETURNING visual_id INTO v_visual_id;
END;
$$;
-- DDL for Function INSERT_PHYQUERY_TC_RUN
CREATE OR REPLACE FUNCTION insert_phyquery_tc_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_report_path text, v_report_name text, v_dashboard text, v_subject_area text, v_bi_conn_id integer, v_bi_conn_user text, v_reportxml_cmp_status integer, v_phyquery_cmp_status integer, v_logquery_cmp_status integer, v_reportxml_bm bytea, v_reportxml_rs bytea, v_reportxml_diff integer, v_phyquery_bm bytea, v_phyquery_rs bytea, v_phyquery_diff integer, v_logquery_bm bytea, v_logquery_rs bytea, v_logquery_diff integer, v_start_time timestamp, v_end_time timestamp, v_bm_start_time timestamp, v_bm_end_time timestamp, v_message text, v_parameters text, INOUT v_tc_run_id integer, v_disposition bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_phyquery_tc_run (tc_run_id, tp_id, tp_name, tc_id, tp_run_id, report_path, report_name, dashboard, subject_area, bi_conn_id, bi_conn_user, reportxml_cmp_status, phyquery_cmp_status, logquery_cmp_status, reportxml_bm, reportxml_rs, reportxml_diff, phyquery_bm, phyquery_rs, phyquery_diff, logquery_bm, logquery_rs, logquery_diff, start_time, end_time, bm_start_time, bm_end_time, message, parameters, disposition) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_phyquery_tc_run','tc_run_id'))), v_tp_id, v_tp_name, v_tc_id, v_tp_run_id, v_report_path, v_report_name, v_dashboard, v_subject_area, v_bi_conn_id, v_bi_conn_user, v_reportxml_cmp_status, v_phyquery_cmp_status, v_logquery_cmp_status, v_reportxml_bm, v_reportxml_rs, v_reportxml_diff, v_phyquery_bm, v_phyquery_rs, v_phyquery_diff, v_logquery_bm, v_logquery_rs, v_logquery_diff, v_start_time, v_end_time, v_bm_start_time, v_bm_end_time, v_message, v_parameters, v_disposition) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_PHYQUERY_TESTCASES
CREATE OR REPLACE FUNCTION insert_phyquery_testcases(v_tp_id integer, v_tp_name text, v_conn_id integer, v_user_name text, v_report_path text, v_report_name text, v_dashboard text, v_subject_area text, v_repxml_benchmark_data bytea, v_phyqry_benchmark_data bytea, v_logqry_benchmark_data bytea, v_repxml_benchmark_status integer, v_phyqry_benchmark_status integer, v_logqry_benchmark_status integer, v_start_time timestamp, v_end_time timestamp, v_parameters text, v_message text, INOUT v_tc_id integer, v_description bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_phyquery_testcase (tc_id, tp_id, tp_name, conn_id, user_name, report_path, report_name, dashboard, subject_area, repxml_benchmark_data, phyqry_benchmark_data, logqry_benchmark_data, repxml_benchmark_status, phyqry_benchmark_status, logqry_benchmark_status, start_time, end_time, parameters, message, description) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_phyquery_testcase','tc_id'))), v_tp_id, v_tp_name, v_conn_id, v_user_name, v_report_path, v_report_name, v_dashboard, v_subject_area, v_repxml_benchmark_data, v_phyqry_benchmark_data, v_logqry_benchmark_data, v_repxml_benchmark_status, v_phyqry_benchmark_status, v_logqry_benchmark_status, v_start_time, v_end_time, v_parameters, v_message, v_description) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_POWERBIVISUAL_RULES
CREATE OR REPLACE FUNCTION insert_powerbivisual_rules(v_tp_id integer, v_rule_name text, v_rule_query bytea, v_bad_data_flag boolean, v_description text, v_report_tc_id integer, v_report_id text, v_page_id text, v_visual_id text, v_is_enabled boolean, OUT v_rule_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbivisual_rule (rule_id, tp_id, rule_name, rule_query, bad_data_flag, description, report_tc_id, report_id, page_id, visual_id, is_enabled) VALUES (nextval(pg_get_serial_sequence('t_powerbivisual_rule','rule_id')), v_tp_id, v_rule_name, v_rule_query, v_bad_data_flag, v_description, v_report_tc_id::text, v_report_id, v_page_id, v_visual_id, v_is_enabled) RETURNING rule_id INTO v_rule_id;
END;
$$;
-- DDL for Function INSERT_POWERBIVISUAL_RULES_RUN
CREATE OR REPLACE FUNCTION insert_powerbivisual_rules_run(v_tp_id integer, v_tp_run_id integer, v_view_id integer, v_rule_id integer, v_rule_name text, v_run_status text, v_query text, v_bad_records_count integer, v_good_records_count integer, v_total_records_count integer, v_description text, INOUT v_rule_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbivisual_rules_run (rule_run_id, tp_id, tp_run_id, view_id, rule_id, rule_name, run_status, query, bad_records_count, good_records_count, total_records_count, description) VALUES (COALESCE(NULLIF(v_rule_run_id,0),nextval(pg_get_serial_sequence('t_powerbivisual_rules_run','rule_run_id'))), v_tp_id, v_tp_run_id, v_view_id, v_rule_id, v_rule_name, v_run_status, v_query, v_bad_records_count, v_good_records_count, v_total_records_count, v_description) RETURNING rule_run_id INTO v_rule_run_id;
END;
$$;
-- DDL for Function INSERT_POWERBI_TC_RUN
DROP FUNCTION IF EXISTS insert_powerbi_tc_run(integer, text, integer, integer, integer, text, integer, text, timestamp, timestamp, text, integer, text, bytea, bytea, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, bytea, bytea, bytea, bytea, bytea, integer, text, text, text, text, double precision, text, text, text, integer);
CREATE OR REPLACE FUNCTION insert_powerbi_tc_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_result_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, v_model_type text, v_run_settings bytea, v_benchmark_data bytea, v_ignore_data_diff text, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_source_table_name text, OUT v_tc_run_id integer, v_target_table_name text, v_filters_data bytea, v_benchmarkfilters_data bytea, v_page_list_data bytea, v_benchmark_page_list_data bytea, v_visual_list_data bytea, v_benchmark_visual_list_data bytea, v_parent_runid integer, v_visual_type text, v_visual_title text, v_name text, v_data_resultset text, v_load_time double precision, v_rls_user_list text, v_mapping_workspace text, v_mapping_report text, v_mapping_connectionid integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbi_tc_run (tc_run_id, tp_id, tp_name, tc_id, tp_run_id, bi_conn_id, bi_user, run_status, result_data, start_time, end_time, message, differences, model_type, run_settings, benchmark_data, ignore_data_diff, only_in_src_status, only_in_src_cnt, only_in_src_data, only_in_tgt_status, only_in_tgt_cnt, only_in_tgt_data, data_diff_status, data_diff_cnt, data_diff_data, matched_data_status, matched_data_cnt, matched_data, duplicate_source_status, duplicate_source_cnt, duplicate_source_data, duplicate_target_status, duplicate_target_cnt, duplicate_target_data, only_in_src_query, only_in_target_query, data_diff_query, matched_data_query, duplicate_source_query, duplicate_target_query, source_table_name, target_table_name, filters_data, benchmarkfilters_data, page_list_data, benchmark_page_list_data, visual_list_data, benchmark_visual_list_data, parent_runid, visual_type, visual_title, name, data_resultset, load_time, rls_user_list, mapping_workspace, mapping_report, mapping_connectionid) VALUES (nextval(pg_get_serial_sequence('t_powerbi_tc_run','tc_run_id')), v_tp_id, v_tp_name, v_tc_id, v_tp_run_id, v_bi_conn_id, v_bi_user, v_run_status, v_result_data, v_start_time, v_end_time, v_message, v_differences, v_model_type, v_run_settings, v_benchmark_data, v_ignore_data_diff, v_only_in_src_status, v_only_in_src_cnt, v_only_in_src_data, v_only_in_tgt_status, v_only_in_tgt_cnt, v_only_in_tgt_data, v_data_diff_status, v_data_diff_cnt, v_data_diff_data, v_matched_data_status, v_matched_data_cnt, v_matched_data, v_duplicate_source_status, v_duplicate_source_cnt, v_duplicate_source_data, v_duplicate_target_status, v_duplicate_target_cnt, v_duplicate_target_data, v_only_in_src_query, v_only_in_target_query, v_data_diff_query, v_matched_data_query, v_duplicate_source_query, v_duplicate_target_query, v_source_table_name, v_target_table_name, v_filters_data, v_benchmarkfilters_data, v_page_list_data, v_benchmark_page_list_data, v_visual_list_data, v_benchmark_visual_list_data, v_parent_runid, v_visual_type, v_visual_title, v_name, v_data_resultset, v_load_time, v_rls_user_list, v_mapping_workspace, v_mapping_report, v_mapping_connectionid) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_POWERBI_TESTCASE
DROP FUNCTION IF EXISTS insert_powerbi_testcase(integer, text, integer, text, text, text, text, text, integer, text);
CREATE OR REPLACE FUNCTION insert_powerbi_testcase(v_tp_id integer, v_tp_name text, v_conn_id integer, v_conn_user text, v_modeltype text, v_tcjson text, v_name text, v_parent_id text, v_group_id text, v_description text, OUT v_tc_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbi_testcase (tc_id, tp_id, tp_name, conn_id, conn_user, modeltype, tcjson, name, parent_id, group_id, description) VALUES (nextval(pg_get_serial_sequence('t_powerbi_testcase','tc_id')), v_tp_id, v_tp_name, v_conn_id, v_conn_user, v_modeltype, v_tcjson, v_name, v_parent_id, v_group_id, v_description) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_POWERBI_TESTCASE_RUN
CREATE OR REPLACE FUNCTION insert_powerbi_testcase_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_name text, v_start_time timestamp, v_end_time timestamp, v_parent_run_id text, v_modeltype text, v_tcjson text, OUT v_tc_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbi_testcase_run (tc_run_id, tp_id, tp_name, tc_id, tp_run_id, bi_conn_id, bi_user, run_status, name, start_time, end_time, parent_run_id, modeltype, tcjson) VALUES (nextval(pg_get_serial_sequence('t_powerbi_testcase_run','tc_run_id')), v_tp_id, v_tp_name, v_tc_id, v_tp_run_id, v_bi_conn_id, v_bi_user, v_run_status, v_name, v_start_time, v_end_time, v_parent_run_id, v_modeltype, v_tcjson) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_POWERBI_TEST_CASES
DROP FUNCTION IF EXISTS insert_powerbi_test_cases(integer, text, text, integer, text, integer, bytea, bytea, timestamp, timestamp, text, integer, text, integer, integer, text, integer, text, text, text, text, text, text, text, text, text, text, text, bytea, text, text, text, text, text, text, text, bytea, text, integer, text, text, text, text, text, text, timestamp, integer, text, text, text, bytea);
DROP FUNCTION IF EXISTS insert_powerbi_test_cases(integer, text, text, integer, text, integer, bytea, bytea, timestamp, timestamp, text, integer, text, integer, integer, text, integer, text, text, text, text, text, text, text, text, text, text, text, bytea, text, text, text, text, bytea, bytea, bytea, bytea, text, integer, text, text, text, text, text, text, timestamp, integer, text, text, text, bytea);
CREATE OR REPLACE FUNCTION insert_powerbi_test_cases(v_tp_id integer, v_tp_name text, v_report_path text, v_conn_id integer, v_user_name text, v_access integer, v_benchmark_data bytea, v_run_settings bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_final_status integer, v_model_type text, INOUT v_tc_id integer, v_group_id text, v_report_id text, v_page_id text, v_visual_id text, v_dataset_id text, v_is_missing text, v_get_report_pdf text, v_get_page_pdf text, v_get_report_filters text, v_compare_report_filters text, v_get_page_filters text, v_compare_page_filters text, v_get_visual_filters text, v_compare_visual_filters text, v_filters_data bytea, v_filters_edited text, v_get_visual_data text, v_comp_visual_list text, v_comp_page_list text, v_page_list_json bytea, v_visual_list_json bytea, v_slicers_data bytea, v_description bytea, v_data_resultset text, v_refresh_reportdata integer, v_title text, v_visualtype text, v_name text, v_parent_id integer, v_embed_url text, v_web_url text, v_load_time double precision, v_noofusers integer, v_userroles_data bytea, v_bookmarkdata text, v_apply_bookmark text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbi_test_case (tp_id, tp_name, report_path, conn_id, user_name, access, benchmark_data, run_settings, start_time, end_time, message, final_status, model_type, tc_id, group_id, report_id, page_id, visual_id, dataset_id, is_missing, get_report_pdf, get_page_pdf, get_report_filters, compare_report_filters, get_page_filters, compare_page_filters, get_visual_filters, compare_visual_filters, filters_data, filters_edited, get_visual_data, comp_visual_list, comp_page_list, page_list_json, visual_list_json, slicers_data, description, data_resultset, refresh_reportdata, title, visualtype, name, parent_id, embed_url, web_url, load_time, noofusers, userroles_data, bookmarkdata, apply_bookmark) VALUES (v_tp_id, v_tp_name, v_report_path, v_conn_id, v_user_name, v_access, v_benchmark_data, v_run_settings, v_start_time, v_end_time, v_message, v_final_status, v_model_type, COALESCE(NULLIF(v_tc_id, 0), (SELECT COALESCE(MAX(tc_id), 0) + 1 FROM t_powerbi_test_case)), v_group_id, v_report_id, v_page_id, v_visual_id, v_dataset_id, v_is_missing, v_get_report_pdf, v_get_page_pdf, v_get_report_filters, v_compare_report_filters, v_get_page_filters, v_compare_page_filters, v_get_visual_filters, v_compare_visual_filters, v_filters_data, v_filters_edited, v_get_visual_data, v_comp_visual_list, v_comp_page_list, v_page_list_json, v_visual_list_json, v_slicers_data, v_description, v_data_resultset, v_refresh_reportdata, v_title, v_visualtype, v_name, v_parent_id, v_embed_url, v_web_url, v_load_time, v_noofusers, v_userroles_data, v_bookmarkdata, v_apply_bookmark) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_REGFILE_DATA
CREATE OR REPLACE FUNCTION insert_regfile_data(v_data bytea, v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_regfile_data (id, data) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_regfile_data','id'))), v_data);
END;
$$;
-- DDL for Function INSERT_REGR_DATA
CREATE OR REPLACE FUNCTION insert_regr_data(v_utd_fname text, v_utd_lname text, v_utd_cname text, v_utd_email text, v_utd_cnum text, v_utd_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_regr_data (utd_fname, utd_lname, utd_cname, utd_email, utd_cnum, utd_id) VALUES (v_utd_fname, v_utd_lname, v_utd_cname, v_utd_email, v_utd_cnum, v_utd_id);
END;
$$;
-- DDL for Function INSERT_REPORT_TC_RUN
DROP FUNCTION IF EXISTS insert_report_tc_run(integer, text, integer, integer, integer, text, integer, text, timestamp, timestamp, text, integer, text, bytea, integer, bytea, integer, integer, bytea, integer, bytea, bytea, bytea, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, bytea, bytea, bytea, integer, text, text, bytea);
CREATE OR REPLACE FUNCTION insert_report_tc_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_result_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, v_format text, v_run_settings bytea, v_reportxml_run_status integer, v_reportxml_rs_data bytea, v_reportxml_differences integer, v_logquery_run_status integer, v_logquery_rs_data bytea, v_logquery_differences integer, v_benchmark_data bytea, v_catalog_benchmark_data bytea, v_logical_benchmark_data bytea, v_ignore_data_diff text, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, OUT v_tc_run_id integer, v_source_table_name text, v_target_table_name text, v_disposition bytea, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_parent_runid integer, v_properties text, v_meta_data text, v_filters_bm_data bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_report_tc_run (tc_run_id, tp_id, tp_name, tc_id, tp_run_id, bi_conn_id, bi_user, run_status, result_data, start_time, end_time, message, differences, format, run_settings, reportxml_run_status, reportxml_rs_data, reportxml_differences, logquery_run_status, logquery_rs_data, logquery_differences, benchmark_data, catalog_benchmark_data, logical_benchmark_data, ignore_data_diff, only_in_src_status, only_in_src_cnt, only_in_src_data, only_in_tgt_status, only_in_tgt_cnt, only_in_tgt_data, data_diff_status, data_diff_cnt, data_diff_data, matched_data_status, matched_data_cnt, matched_data, duplicate_source_status, duplicate_source_cnt, duplicate_source_data, duplicate_target_status, duplicate_target_cnt, duplicate_target_data, only_in_src_query, only_in_target_query, data_diff_query, matched_data_query, duplicate_source_query, duplicate_target_query, source_table_name, target_table_name, disposition, markups_data, filters_data, params_data, parent_runid, properties, meta_data, filters_bm_data) VALUES (nextval(pg_get_serial_sequence('t_report_tc_run','tc_run_id')), v_tp_id, v_tp_name, v_tc_id, v_tp_run_id, v_bi_conn_id, v_bi_user, v_run_status, v_result_data, v_start_time, v_end_time, v_message, v_differences, v_format, v_run_settings, v_reportxml_run_status, v_reportxml_rs_data, v_reportxml_differences, v_logquery_run_status, v_logquery_rs_data, v_logquery_differences, v_benchmark_data, v_catalog_benchmark_data, v_logical_benchmark_data, v_ignore_data_diff, v_only_in_src_status, v_only_in_src_cnt, v_only_in_src_data, v_only_in_tgt_status, v_only_in_tgt_cnt, v_only_in_tgt_data, v_data_diff_status, v_data_diff_cnt, v_data_diff_data, v_matched_data_status, v_matched_data_cnt, v_matched_data, v_duplicate_source_status, v_duplicate_source_cnt, v_duplicate_source_data, v_duplicate_target_status, v_duplicate_target_cnt, v_duplicate_target_data, v_only_in_src_query, v_only_in_target_query, v_data_diff_query, v_matched_data_query, v_duplicate_source_query, v_duplicate_target_query, v_source_table_name, v_target_table_name, v_disposition, v_markups_data, v_filters_data, v_params_data, v_parent_runid, v_properties, v_meta_data, v_filters_bm_data) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_RULE_FAILURES
-- The code passes the failure id as a number (0 for a new one, which gets the next id) and the rule id as text.
DROP FUNCTION IF EXISTS insert_rule_failures(text, integer, integer, integer, integer, integer, bytea, text, integer, timestamp, timestamp, text, text);
CREATE OR REPLACE FUNCTION insert_rule_failures(INOUT v_failure_id integer, v_ts_id integer, v_ts_run_id integer, v_bi_conn_id integer, v_ts_obj_id integer, v_rule_id text, v_failure_xml bytea, v_message text, v_status integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF COALESCE(v_failure_id, 0) = 0 THEN
    SELECT COALESCE(MAX(failure_id::integer), 0) + 1 INTO v_failure_id FROM t_rule_failure;
  END IF;
  INSERT INTO t_rule_failure (failure_id, ts_id, ts_run_id, bi_conn_id, ts_obj_id, rule_id, failure_xml, message, status, created_date, updated_date, created_by, updated_by) VALUES (v_failure_id::text, v_ts_id, v_ts_run_id, v_bi_conn_id, v_ts_obj_id, v_rule_id::integer, v_failure_xml, v_message, v_status, v_created_date, v_updated_date, v_created_by, v_updated_by);
END;
$$;
-- DDL for Function INSERT_SECURITY_POWERBI
CREATE OR REPLACE FUNCTION insert_security_powerbi(v_modelname text, v_description text, v_created_by integer, v_roles bytea, v_userlist bytea, OUT v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_security_powerbi (id, modelname, description, created_by, roles, userlist, created_date, updated_date) VALUES (nextval(pg_get_serial_sequence('t_security_powerbi','id')), v_modelname, v_description, v_created_by, v_roles, v_userlist, now(), now()) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_SECURITY_TC_RUN
DROP FUNCTION IF EXISTS insert_security_tc_run(integer, text, integer, integer, integer, text, integer, integer, text, bytea, timestamp, timestamp, text, integer, integer, bytea);
CREATE OR REPLACE FUNCTION insert_security_tc_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_status integer, v_result_data bytea, v_benchmark_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, INOUT v_tc_run_id integer, v_disposition bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_security_tc_run (tc_run_id, tp_id, tp_name, tc_id, tp_run_id, bi_conn_id, bi_user, run_status, status, result_data, benchmark_data, start_time, end_time, message, differences, disposition) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_security_tc_run','tc_run_id'))), v_tp_id, v_tp_name, v_tc_id, v_tp_run_id, v_bi_conn_id, v_bi_user, v_run_status, v_status, v_result_data, v_benchmark_data, v_start_time, v_end_time, v_message, v_differences, v_disposition) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_SECURITY_TESTCASES
CREATE OR REPLACE FUNCTION insert_security_testcases(v_tp_id integer, v_tp_name text, v_conn_id integer, v_user_name text, v_account_name text, v_account_type text, v_account_id text, v_account_cuid text, v_access integer, v_benchmark_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, INOUT v_tc_id integer, v_description bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_security_testcase (tc_id, tp_id, tp_name, conn_id, user_name, account_name, account_type, account_id, account_cuid, access, benchmark_data, start_time, end_time, message, description) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_security_testcase','tc_id'))), v_tp_id, v_tp_name, v_conn_id, v_user_name, v_account_name, v_account_type, v_account_id, v_account_cuid, v_access, v_benchmark_data, v_start_time, v_end_time, v_message, v_description) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_SERVER_URL
CREATE OR REPLACE FUNCTION insert_server_url(v_server_url text, v_micro_server_url text, INOUT v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_server_url (id, server_url, micro_server_url) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_server_url','id'))), v_server_url, v_micro_server_url) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_SMTP_SETTINGS
CREATE OR REPLACE FUNCTION insert_smtp_settings(v_smtp_user_id integer, v_smtp_server text, v_smtp_port integer, v_smtp_username text, v_smtp_password text, v_smtp_timeout integer, v_smtp_enable_ssl text, v_smtp_created_by text, v_smtp_updated_by text, v_smtp_auth_type integer, INOUT v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_smtp_setting (id, smtp_user_id, smtp_server, smtp_port, smtp_username, smtp_password, smtp_timeout, smtp_enable_ssl, smtp_created_by, smtp_updated_by, smtp_auth_type) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_smtp_setting','id'))), v_smtp_user_id, v_smtp_server, v_smtp_port, v_smtp_username, v_smtp_password, v_smtp_timeout, v_smtp_enable_ssl, v_smtp_created_by, v_smtp_updated_by, v_smtp_auth_type) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_SSO_CONNECTIONS
CREATE OR REPLACE FUNCTION insert_sso_connections(INOUT v_id integer, v_conjur_name text, v_conjur_account text, v_conjur_auth_login text, v_conjur_auth_apikey text, v_conjur_app_url text, v_conjur_auth_url text, v_conjur_service_url text, v_conjur_sslcert_base64 text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_sso_connection (id, conjur_name, conjur_account, conjur_auth_login, conjur_auth_apikey, conjur_app_url, conjur_auth_url, conjur_service_url, conjur_sslcert_base64) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_sso_connection','id'))), v_conjur_name, v_conjur_account, v_conjur_auth_login, v_conjur_auth_apikey, v_conjur_app_url, v_conjur_auth_url, v_conjur_service_url, v_conjur_sslcert_base64) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_STRESS_TC_RUN
CREATE OR REPLACE FUNCTION insert_stress_tc_run(v_tp_id integer, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_page_path text, v_page text, v_model_type integer, v_parameters bytea, v_noofruns integer, OUT v_tc_run_id integer, v_runstatus1 integer, v_avg_time_run1 text, v_total_timeout1 text, v_min_time_run1 text, v_max_time_run1 text, v_total_run1 text, v_message1 text, v_byte_sec1 double precision, v_webresponsecodes1 text, v_login_failures_run1 integer, v_runstatus2 integer, v_avg_time_run2 text, v_total_timeout2 text, v_min_time_run2 text, v_max_time_run2 text, v_total_run2 text, v_message2 text, v_byte_sec2 double precision, v_webresponsecodes2 text, v_login_failures_run2 integer, v_runstatus3 integer, v_avg_time_run3 text, v_total_timeout3 text, v_min_time_run3 text, v_max_time_run3 text, v_total_run3 text, v_message3 text, v_byte_sec3 double precision, v_webresponsecodes3 text, v_login_failures_run3 integer, v_runstatus4 integer, v_avg_time_run4 text, v_total_timeout4 text, v_min_time_run4 text, v_max_time_run4 text, v_total_run4 text, v_message4 text, v_byte_sec4 double precision, v_webresponsecodes4 text, v_login_failures_run4 integer, v_runstatus5 integer, v_avg_time_run5 text, v_total_timeout5 text, v_min_time_run5 text, v_max_time_run5 text, v_total_run5 text, v_message5 text, v_byte_sec5 double precision, v_webresponsecodes5 text, v_login_failures_run5 integer, v_description bytea, v_disposition bytea, v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_stress_tc_run (tc_run_id, tp_id, tc_id, tp_name, tp_run_id, bi_conn_id, bi_user, page_path, page, model_type, parameters, noofruns, runstatus1, avg_time_run1, total_timeout1, min_time_run1, max_time_run1, total_run1, message1, byte_sec1, webresponsecodes1, login_failures_run1, runstatus2, avg_time_run2, total_timeout2, min_time_run2, max_time_run2, total_run2, message2, byte_sec2, webresponsecodes2, login_failures_run2, runstatus3, avg_time_run3, total_timeout3, min_time_run3, max_time_run3, total_run3, message3, byte_sec3, webresponsecodes3, login_failures_run3, runstatus4, avg_time_run4, total_timeout4, min_time_run4, max_time_run4, total_run4, message4, byte_sec4, webresponsecodes4, login_failures_run4, runstatus5, avg_time_run5, total_timeout5, min_time_run5, max_time_run5, total_run5, message5, byte_sec5, webresponsecodes5, login_failures_run5, description, disposition) VALUES (nextval(pg_get_serial_sequence('t_stress_tc_run','tc_run_id')), v_tp_id, v_tc_id, v_tp_name, v_tp_run_id, v_bi_conn_id, v_bi_user, v_page_path, v_page, v_model_type, v_parameters, v_noofruns, v_runstatus1, v_avg_time_run1, v_total_timeout1, v_min_time_run1, v_max_time_run1, v_total_run1, v_message1, v_byte_sec1, v_webresponsecodes1, v_login_failures_run1, v_runstatus2, v_avg_time_run2, v_total_timeout2, v_min_time_run2, v_max_time_run2, v_total_run2, v_message2, v_byte_sec2, v_webresponsecodes2, v_login_failures_run2, v_runstatus3, v_avg_time_run3, v_total_timeout3, v_min_time_run3, v_max_time_run3, v_total_run3, v_message3, v_byte_sec3, v_webresponsecodes3, v_login_failures_run3, v_runstatus4, v_avg_time_run4, v_total_timeout4, v_min_time_run4, v_max_time_run4, v_total_run4, v_message4, v_byte_sec4, v_webresponsecodes4, v_login_failures_run4, v_runstatus5, v_avg_time_run5, v_total_timeout5, v_min_time_run5, v_max_time_run5, v_total_run5, v_message5, v_byte_sec5, v_webresponsecodes5, v_login_failures_run5, v_description, v_disposition) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_SUBJECTAREAS_DATA
CREATE OR REPLACE FUNCTION insert_subjectareas_data(v_tp_id integer, v_tp_name text, v_bi_conn_id integer, v_bi_conn_user text, v_benchmark_data bytea, v_benchmark_time timestamp, v_message text, INOUT v_tc_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_subjectareas_data (tc_id, tp_id, tp_name, bi_conn_id, bi_conn_user, benchmark_data, benchmark_time, message) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_subjectareas_data','tc_id'))), v_tp_id, v_tp_name, v_bi_conn_id, v_bi_conn_user, v_benchmark_data, v_benchmark_time, v_message) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_SUBJECTAREA_TC_RUN
CREATE OR REPLACE FUNCTION insert_subjectarea_tc_run(v_tp_id integer, v_tp_name text, v_tp_run_id integer, v_subject_area text, v_bi_conn_id integer, v_bi_conn_user text, v_start_time timestamp, v_end_time timestamp, v_sa_test_type text, v_sa_test_details bytea, v_logical_query bytea, v_physical_query bytea, v_physical_query_status integer, v_result_data bytea, v_result_data_status integer, v_message bytea, INOUT v_tc_run_id integer, v_disposition bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_subjectarea_tc_run (tc_run_id, tp_id, tp_name, tp_run_id, subject_area, bi_conn_id, bi_conn_user, start_time, end_time, sa_test_type, sa_test_details, logical_query, physical_query, physical_query_status, result_data, result_data_status, message, disposition) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_subjectarea_tc_run','tc_run_id'))), v_tp_id, v_tp_name, v_tp_run_id, v_subject_area, v_bi_conn_id, v_bi_conn_user, v_start_time, v_end_time, v_sa_test_type, v_sa_test_details, v_logical_query, v_physical_query, v_physical_query_status, v_result_data, v_result_data_status, v_message, v_disposition) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_SUBJECTAREA_TESTCASES
CREATE OR REPLACE FUNCTION insert_subjectarea_testcases(v_tp_id integer, v_tp_name text, v_bi_conn_id integer, v_bi_conn_user text, v_subject_area text, v_start_time timestamp, v_end_time timestamp, v_selected_sa_items bytea, INOUT v_tc_id integer, v_description bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_subjectarea_testcase (tc_id, tp_id, tp_name, bi_conn_id, bi_conn_user, subject_area, start_time, end_time, selected_sa_items, description) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_subjectarea_testcase','tc_id'))), v_tp_id, v_tp_name, v_bi_conn_id, v_bi_conn_user, v_subject_area, v_start_time, v_end_time, v_selected_sa_items, v_description) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_TESTCASES
CREATE OR REPLACE FUNCTION insert_testcases(v_tp_id integer, v_tp_name text, v_tp_mes text, v_conn_id integer, v_user_name text, v_page_path text, v_page_name text, v_access integer, v_start_time timestamp, v_end_time timestamp, v_parameters bytea, v_benchmark_data bytea, v_model_type integer, v_format text, v_sla_time text, INOUT v_tc_id integer, v_prompt_bm_data bytea, v_final_status integer, v_clientstate_xml bytea, v_prompt_bm_status integer, v_selectors_data bytea, v_benchmark_type integer, v_sap_report_cuid text, v_permissions_data bytea, v_permissions_status integer, v_audit_data bytea, v_audit_status integer, v_tab_user_id text, v_site_id text, v_project_id text, v_workbook_id text, v_view_id text, v_tab_content_url text, v_description bytea, v_report_defn text, v_workbook_defn text, v_run_type integer, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_properties text, v_meta_data text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testcase (tc_id, tp_id, tp_name, tp_mes, conn_id, user_name, page_path, page_name, access, start_time, end_time, parameters, benchmark_data, model_type, format, sla_time, prompt_bm_data, final_status, clientstate_xml, prompt_bm_status, selectors_data, benchmark_type, sap_report_cuid, permissions_data, permissions_status, audit_data, audit_status, tab_user_id, site_id, project_id, workbook_id, view_id, tab_content_url, description, report_defn, workbook_defn, run_type, markups_data, filters_data, params_data, properties, meta_data) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_testcase','tc_id'))), v_tp_id, v_tp_name, v_tp_mes, v_conn_id, v_user_name, v_page_path, v_page_name, v_access, v_start_time, v_end_time, v_parameters, v_benchmark_data, v_model_type, v_format, v_sla_time, v_prompt_bm_data, v_final_status, v_clientstate_xml, v_prompt_bm_status, v_selectors_data, v_benchmark_type, v_sap_report_cuid, v_permissions_data, v_permissions_status, v_audit_data, v_audit_status, v_tab_user_id, v_site_id, v_project_id, v_workbook_id, v_view_id, v_tab_content_url, v_description, v_report_defn, v_workbook_defn, v_run_type, v_markups_data, v_filters_data, v_params_data, v_properties, v_meta_data) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_TESTCASE_RUN
DROP FUNCTION IF EXISTS insert_testcase_run(integer, integer, text, integer, timestamp, timestamp, timestamp, timestamp, text, text, integer, text, integer, text, integer, integer, bytea, text, integer, bytea, bytea, integer, text, text, bytea, text);
CREATE OR REPLACE FUNCTION insert_testcase_run(v_tp_id integer, v_bi_conn_id integer, v_bi_user text, v_runstatus integer, v_bm_start_time timestamp, v_bm_end_time timestamp, v_start_time timestamp, v_end_time timestamp, v_message text, v_pdf_files text, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_resultdata bytea, INOUT v_tc_run_id integer, v_prompt_rs_status integer, v_prompt_rs_data bytea, v_metrics_data text, v_prompt_differences integer, v_benchmark_data bytea, v_prompt_bm_data bytea, v_run_type integer, v_format text, v_sla_time text, v_disposition bytea, v_meta_data text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testcase_run (tc_run_id, tp_id, bi_conn_id, bi_user, runstatus, bm_start_time, bm_end_time, start_time, end_time, message, pdf_files, tc_id, tp_name, tp_run_id, resultdata, prompt_rs_status, prompt_rs_data, metrics_data, prompt_differences, benchmark_data, prompt_bm_data, run_type, format, sla_time, disposition, meta_data) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_testcase_run','tc_run_id'))), v_tp_id, v_bi_conn_id, v_bi_user, v_runstatus, v_bm_start_time, v_bm_end_time, v_start_time, v_end_time, v_message, v_pdf_files, v_tc_id, v_tp_name, v_tp_run_id, v_resultdata, v_prompt_rs_status, v_prompt_rs_data, v_metrics_data, v_prompt_differences, v_benchmark_data, v_prompt_bm_data, v_run_type, v_format, v_sla_time, v_disposition, v_meta_data) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_TESTPLAN
CREATE OR REPLACE FUNCTION insert_testplan(v_tp_name text, v_bi_conn_id integer, v_bi_conn_name text, v_bi_user_name text, v_tp_type_id integer, v_repository_name text, v_settings text, INOUT v_tp_id integer, v_owner_id text, v_bi_conn_two_id integer, v_bi_conn_two_name text, v_selected_folders bytea, v_alm_conn_id integer, v_alm_testplan_path text, v_alm_run_info bytea, v_db_conn_id integer, v_compare_type integer, v_adv_settings bytea, v_bi_site text, v_bi_site_two text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testplan (tp_id, tp_name, bi_conn_id, bi_conn_name, bi_user_name, tp_type_id, repository_name, settings, owner_id, bi_conn_two_id, bi_conn_two_name, selected_folders, alm_conn_id, alm_testplan_path, alm_run_info, db_conn_id, compare_type, adv_settings, bi_site, bi_site_two) VALUES (COALESCE(NULLIF(v_tp_id,0),nextval(pg_get_serial_sequence('t_testplan','tp_id'))), v_tp_name, v_bi_conn_id, v_bi_conn_name, v_bi_user_name, v_tp_type_id, v_repository_name, v_settings, v_owner_id, v_bi_conn_two_id, v_bi_conn_two_name, v_selected_folders, v_alm_conn_id, v_alm_testplan_path, v_alm_run_info, v_db_conn_id, v_compare_type, v_adv_settings, v_bi_site, v_bi_site_two) RETURNING tp_id INTO v_tp_id;
END;
$$;
-- DDL for Function INSERT_TESTPLAN_GROUP_MAPPING
CREATE OR REPLACE FUNCTION insert_testplan_group_mapping(v_testplan_name text, v_testplan_id integer, v_group_id integer, v_group_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testplan_group_mapping (testplan_name, testplan_id, group_id, group_name) VALUES (v_testplan_name, v_testplan_id, v_group_id, v_group_name);
END;
$$;
-- DDL for Function INSERT_TESTPLAN_RUN_LOG
CREATE OR REPLACE FUNCTION insert_testplan_run_log(v_run_id integer, v_step_id integer, v_step_run integer, v_log_message text, v_log_level text, v_log_time timestamp, v_created_by text, v_created_time timestamp)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testplan_run_log (run_id, step_id, step_run, log_message, log_level, log_time, created_by, created_time) VALUES (v_run_id, v_step_id, v_step_run, v_log_message, v_log_level, v_log_time, v_created_by, v_created_time);
END;
$$;
-- DDL for Function INSERT_TESTPLAN_RUN
CREATE OR REPLACE FUNCTION insert_testplan_run(v_tp_id integer, v_tp_name text, v_bi_conn_id integer, v_bi_user text, v_tp_type integer, v_settings text, v_total_tc integer, v_success_tc integer, v_failed_tc integer, v_error_tc integer, v_timeout_tc integer, v_status integer, v_run_user text, v_is_server_run text, INOUT v_tp_run_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testplan_run (tp_run_id, tp_id, tp_name, bi_conn_id, bi_user, tp_type, settings, total_tc, success_tc, failed_tc, error_tc, timeout_tc, status, run_user, is_server_run) VALUES (COALESCE(NULLIF(v_tp_run_id,0),nextval(pg_get_serial_sequence('t_testplan_run','tp_run_id'))), v_tp_id, v_tp_name, v_bi_conn_id, v_bi_user, v_tp_type, v_settings, v_total_tc, v_success_tc, v_failed_tc, v_error_tc, v_timeout_tc, v_status, v_run_user, v_is_server_run) RETURNING tp_run_id INTO v_tp_run_id;
END;
$$;
-- DDL for Function INSERT_TESTSUITE
CREATE OR REPLACE FUNCTION insert_testsuite(INOUT v_ts_id integer, v_name text, v_bi_conn_id integer, v_description text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testsuite (ts_id, ts_name, bi_conn_id, ts_description, created_date, updated_date, created_by, updated_by) VALUES (COALESCE(NULLIF(v_ts_id,0),nextval(pg_get_serial_sequence('t_testsuite','ts_id'))), v_name, v_bi_conn_id, v_description, v_created_date, v_updated_date, v_created_by, v_updated_by) RETURNING ts_id INTO v_ts_id;
END;
$$;
-- DDL for Function INSERT_TESTSUITE_OBJECTS
CREATE OR REPLACE FUNCTION insert_testsuite_objects(v_ts_id integer, INOUT v_obj_id integer, v_obj_ref text, v_name text, v_active_flag boolean, v_obj_type text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testsuite_object (obj_id, ts_id, obj_ref, name, active_flag, obj_type, created_date, updated_date, created_by, updated_by) VALUES (COALESCE(NULLIF(v_obj_id,0),nextval(pg_get_serial_sequence('t_testsuite_object','obj_id'))), v_ts_id, v_obj_ref, v_name, v_active_flag, v_obj_type, v_created_date, v_updated_date, v_created_by, v_updated_by) RETURNING obj_id INTO v_obj_id;
END;
$$;
-- DDL for Function INSERT_TESTSUITE_RUN
CREATE OR REPLACE FUNCTION insert_testsuite_run(v_ts_id integer, INOUT v_ts_run_id integer, v_bi_conn_id integer, v_workbooks integer, v_new_views integer, v_datasources integer, v_new_columns integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testsuite_run (ts_run_id, ts_id, bi_conn_id, workbooks, new_views, datasources, new_columns, created_date, updated_date, created_by, updated_by) VALUES (COALESCE(NULLIF(v_ts_run_id,0),nextval(pg_get_serial_sequence('t_testsuite_run','ts_run_id'))), v_ts_id, v_bi_conn_id, v_workbooks, v_new_views, v_datasources, v_new_columns, v_created_date, v_updated_date, v_created_by, v_updated_by) RETURNING ts_run_id INTO v_ts_run_id;
END;
$$;
-- DDL for Function INSERT_TRAIL
DROP FUNCTION IF EXISTS insert_trail(text, text, timestamp, integer, integer, integer);
CREATE OR REPLACE FUNCTION insert_trail(v_name text, v_start_time text, v_end_time text, v_period integer, v_haslickey integer, INOUT v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_trail (id, name, start_time, end_time, period, haslickey) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_trail','id'))), v_name, v_start_time, v_end_time, v_period, v_haslickey) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_TS_METADATA_OBJECTS
CREATE OR REPLACE FUNCTION insert_ts_metadata_objects(INOUT v_metadata_obj_id integer, v_ts_id integer, v_ts_run_id integer, v_ts_obj_id integer, v_obj_name text, v_obj_path text, v_obj_ref text, v_obj_type text, v_rule_type text, v_rule_bi_tool text, v_bi_conn_id integer, v_revision text, v_content text, v_view_count integer, v_datasource_count integer, v_column_count integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_ts_metadata_object (metadata_obj_id, ts_id, ts_run_id, ts_obj_id, obj_name, obj_path, obj_ref, obj_type, rule_type, rule_bi_tool, bi_conn_id, revision, content, view_count, datasource_count, column_count, created_date, updated_date, created_by, updated_by) VALUES (COALESCE(NULLIF(v_metadata_obj_id,0),nextval(pg_get_serial_sequence('t_ts_metadata_object','metadata_obj_id'))), v_ts_id, v_ts_run_id, v_ts_obj_id, v_obj_name, v_obj_path, v_obj_ref, v_obj_type, v_rule_type, v_rule_bi_tool, v_bi_conn_id, v_revision, v_content, v_view_count, v_datasource_count, v_column_count, v_created_date, v_updated_date, v_created_by, v_updated_by) RETURNING metadata_obj_id INTO v_metadata_obj_id;
END;
$$;
-- DDL for Function INSERT_T_CATALOG_VIEW_REPORT_RESULTS
CREATE OR REPLACE FUNCTION insert_t_catalog_view_report_results(v_testcase_id integer, v_testcase_run_id integer, v_tp_run_id integer, v_view_id integer, v_benchmark_query bytea, v_result_query bytea, v_only_in_src_query bytea, v_only_in_tgt_query bytea, v_diff_query bytea, v_only_src_data text, v_only_tgt_data text, v_diff_data text, v_benchmark_data text, v_result_data text, v_only_in_src_cnt integer, v_only_in_tgt_cnt integer, v_data_diff_cnt integer, v_benchmark_count integer, v_result_count integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_catalog_view_report_result (testcase_id, testcase_run_id, tp_run_id, view_id, benchmark_query, result_query, only_in_src_query, only_in_tgt_query, diff_query, only_src_data, only_tgt_data, diff_data, benchmark_data, result_data, only_in_src_cnt, only_in_tgt_cnt, data_diff_cnt, benchmark_count, result_count) VALUES (v_testcase_id, v_testcase_run_id, v_tp_run_id, v_view_id, v_benchmark_query, v_result_query, v_only_in_src_query, v_only_in_tgt_query, v_diff_query, v_only_src_data, v_only_tgt_data, v_diff_data, v_benchmark_data, v_result_data, v_only_in_src_cnt, v_only_in_tgt_cnt, v_data_diff_cnt, v_benchmark_count, v_result_count);
END;
$$;
-- DDL for Function INSERT_T_TESTPLAN_RUN_USERS
CREATE OR REPLACE FUNCTION insert_t_testplan_run_users(v_testplan_id integer, v_testplan_runid integer, v_start_time timestamp, v_end_time timestamp, v_time_diff bigint, v_user_count integer, v_avgresp_time double precision, v_run_id integer, v_response_count integer, v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_testplan_run_user (id, testplan_id, testplan_runid, start_time, end_time, time_diff, user_count, avgresp_time, run_id, response_count) VALUES (COALESCE(NULLIF(v_id,0),nextval(pg_get_serial_sequence('t_testplan_run_user','id'))), v_testplan_id, v_testplan_runid, v_start_time, v_end_time, v_time_diff, v_user_count, v_avgresp_time, v_run_id, v_response_count);
END;
$$;
-- DDL for Function INSERT_T_WEB_RESPONSE_DETAILS
CREATE OR REPLACE FUNCTION insert_t_web_response_details(v_testplanid integer, v_testcaseid integer, v_testplanrunid integer, v_runid integer, v_requesttype text, v_pagename text, v_username text, v_statuscode text, v_contentlength bigint, v_ignoretime double precision, v_totaltime double precision, v_usercount integer, v_runtime double precision, v_pageid integer, v_page_model_type integer, v_bi_soft_type integer, v_starttime timestamp, v_endtime timestamp, v_runstarttime timestamp, v_format text, v_parameters bytea, OUT v_id integer)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_web_response_detail (testplanid, testcaseid, testplanrunid, runid, requesttype, pagename, username, statuscode, contentlength, ignoretime, totaltime, usercount, runtime, pageid, page_model_type, bi_soft_type, starttime, endtime, runstarttime, format, parameters) VALUES (v_testplanid, v_testcaseid, v_testplanrunid, v_runid, v_requesttype, v_pagename, v_username, v_statuscode, v_contentlength, v_ignoretime, v_totaltime, v_usercount, v_runtime, v_pageid, v_page_model_type, v_bi_soft_type, v_starttime, v_endtime, v_runstarttime, v_format, v_parameters) RETURNING id INTO v_id;
END;
$$;
-- DDL for Function INSERT_UPDATE_CATALOG_VIEW_COLUMNS
CREATE OR REPLACE FUNCTION insert_update_catalog_view_columns(v_testplan_id integer, v_t_catalog_view_id integer, v_col_id integer, v_is_selected text, v_is_join text, v_only_in_benchmark text, v_only_in_run text, v_data_differences text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- The plan's choice for one column of a catalog view (a column saved again is replaced).
  DELETE FROM t_catalog_selected_column WHERE testplan_id = v_testplan_id AND t_catalog_view_id = v_t_catalog_view_id AND col_id = v_col_id;
  INSERT INTO t_catalog_selected_column (testplan_id, t_catalog_view_id, col_id, is_selected, is_join, only_in_benchmark, only_in_run, data_differences) VALUES (v_testplan_id, v_t_catalog_view_id, v_col_id, v_is_selected, v_is_join, v_only_in_benchmark, v_only_in_run, v_data_differences);
END;
$$;
-- DDL for Function INSERT_UPDATE_TBLU_CATALOG_XML
CREATE OR REPLACE FUNCTION insert_update_tblu_catalog_xml(v_tc_id integer, v_testcase_run_id integer, v_catalog_xml text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A test case's benchmark (run 0) or run holds one catalog: a new one replaces the old.
  DELETE FROM t_tblu_catalog_xml WHERE tc_id = v_tc_id AND testcase_run_id = v_testcase_run_id;
  INSERT INTO t_tblu_catalog_xml (tc_id, testcase_run_id, catalog_xml) VALUES (v_tc_id, v_testcase_run_id, v_catalog_xml);
END;
$$;
-- DDL for Function INSERT_UPGRADE_TC_RUN
DROP FUNCTION IF EXISTS insert_upgrade_tc_run(integer, integer, text, integer, text, integer, text, integer, text, integer, timestamp, timestamp, integer, integer, timestamp, timestamp, integer, bytea, integer, text, text, bytea, bytea, bytea, text, integer, integer, integer, bytea, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, bytea, bytea, bytea, bytea, bytea, bytea, integer, text, bytea);
CREATE OR REPLACE FUNCTION insert_upgrade_tc_run(v_tc_id integer, v_tp_id integer, v_tp_name text, v_tp_run_id integer, v_report_path text, v_conn_one_id integer, v_conn_one_user text, v_conn_two_id integer, v_conn_two_user text, v_pre_status integer, v_pre_start_time timestamp, v_pre_end_time timestamp, v_pre_error text, v_post_status integer, v_post_start_time timestamp, v_post_end_time timestamp, v_post_error text, v_parameters bytea, v_compare_rows_count integer, v_dashboard text, v_page text, v_differences_data bytea, v_pre_data bytea, v_post_data bytea, v_format text, INOUT v_tc_run_id integer, v_runstatus integer, v_differences integer, v_run_settings bytea, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_source_table_name text, v_target_table_name text, v_disposition bytea, v_pre_markups_data bytea, v_pre_filters_data bytea, v_pre_params_data bytea, v_post_markups_data bytea, v_post_filters_data bytea, v_post_params_data bytea, v_parent_runid integer, v_message text, v_filters_diff_data bytea)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_upgrade_tc_run (tc_run_id, tc_id, tp_id, tp_name, tp_run_id, report_path, conn_one_id, conn_one_user, conn_two_id, conn_two_user, pre_status, pre_start_time, pre_end_time, pre_error, post_status, post_start_time, post_end_time, post_error, parameters, compare_rows_count, dashboard, page, differences_data, pre_data, post_data, format, runstatus, differences, run_settings, only_in_src_status, only_in_src_cnt, only_in_src_data, only_in_tgt_status, only_in_tgt_cnt, only_in_tgt_data, data_diff_status, data_diff_cnt, data_diff_data, matched_data_status, matched_data_cnt, matched_data, duplicate_source_status, duplicate_source_cnt, duplicate_source_data, duplicate_target_status, duplicate_target_cnt, duplicate_target_data, only_in_src_query, only_in_target_query, data_diff_query, matched_data_query, duplicate_source_query, duplicate_target_query, source_table_name, target_table_name, disposition, pre_markups_data, pre_filters_data, pre_params_data, post_markups_data, post_filters_data, post_params_data, parent_runid, message, filters_diff_data) VALUES (COALESCE(NULLIF(v_tc_run_id,0),nextval(pg_get_serial_sequence('t_upgrade_tc_run','tc_run_id'))), v_tc_id, v_tp_id, v_tp_name, v_tp_run_id, v_report_path, v_conn_one_id, v_conn_one_user, v_conn_two_id, v_conn_two_user, v_pre_status, v_pre_start_time, v_pre_end_time, v_pre_error, v_post_status, v_post_start_time, v_post_end_time, v_post_error, v_parameters, v_compare_rows_count, v_dashboard, v_page, v_differences_data, v_pre_data, v_post_data, v_format, v_runstatus, v_differences, v_run_settings, v_only_in_src_status, v_only_in_src_cnt, v_only_in_src_data, v_only_in_tgt_status, v_only_in_tgt_cnt, v_only_in_tgt_data, v_data_diff_status, v_data_diff_cnt, v_data_diff_data, v_matched_data_status, v_matched_data_cnt, v_matched_data, v_duplicate_source_status, v_duplicate_source_cnt, v_duplicate_source_data, v_duplicate_target_status, v_duplicate_target_cnt, v_duplicate_target_data, v_only_in_src_query, v_only_in_target_query, v_data_diff_query, v_matched_data_query, v_duplicate_source_query, v_duplicate_target_query, v_source_table_name, v_target_table_name, v_disposition, v_pre_markups_data, v_pre_filters_data, v_pre_params_data, v_post_markups_data, v_post_filters_data, v_post_params_data, v_parent_runid, v_message, v_filters_diff_data) RETURNING tc_run_id INTO v_tc_run_id;
END;
$$;
-- DDL for Function INSERT_UPGRADE_TESTCASES
DROP FUNCTION IF EXISTS insert_upgrade_testcases(integer, text, integer, text, integer, text, text, text, integer, bytea, text, text, text, integer, bytea, text, text, text, text, text, text, text, text, bytea, bytea, bytea, bytea, bytea, bytea, integer, text, integer);
CREATE OR REPLACE FUNCTION insert_upgrade_testcases(v_tp_id integer, v_tp_name text, v_conn_one_id integer, v_conn_one_user text, v_conn_two_id integer, v_conn_two_user text, v_report_path text, v_page_name text, v_status integer, v_parameters bytea, v_message text, v_dashboard text, v_format text, INOUT v_tc_id integer, v_run_settings bytea, v_model_type text, v_sap_report_cuid text, v_tab_user_id text, v_site_id text, v_project_id text, v_workbook_id text, v_view_id text, v_tab_content_url text, v_clientstate_xml bytea, v_selectors_data bytea, v_description bytea, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_parent_id integer, v_data_resultset text, v_refresh_reportdata integer, v_name text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_upgrade_testcase (tc_id, tp_id, tp_name, conn_one_id, conn_one_user, conn_two_id, conn_two_user, report_path, page_name, status, parameters, message, dashboard, format, run_settings, model_type, sap_report_cuid, tab_user_id, site_id, project_id, workbook_id, view_id, tab_content_url, clientstate_xml, selectors_data, description, markups_data, filters_data, params_data, parent_id, data_resultset, refresh_reportdata, name) VALUES (COALESCE(NULLIF(v_tc_id,0),nextval(pg_get_serial_sequence('t_upgrade_testcase','tc_id'))), v_tp_id, v_tp_name, v_conn_one_id, v_conn_one_user, v_conn_two_id, v_conn_two_user, v_report_path, v_page_name, v_status, v_parameters, v_message, v_dashboard, v_format, v_run_settings, v_model_type, v_sap_report_cuid, v_tab_user_id, v_site_id, v_project_id, v_workbook_id, v_view_id, v_tab_content_url, v_clientstate_xml, v_selectors_data, v_description, v_markups_data, v_filters_data, v_params_data, v_parent_id, v_data_resultset, v_refresh_reportdata, v_name) RETURNING tc_id INTO v_tc_id;
END;
$$;
-- DDL for Function INSERT_USER_GROUP_MAPPING
CREATE OR REPLACE FUNCTION insert_user_group_mapping(v_username text, v_user_id integer, v_group_id integer, v_group_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_mapping_usergroups (username, user_id, group_id, group_name) VALUES (v_username, v_user_id, v_group_id, v_group_name);
END;
$$;
-- DDL for Function INSERT_WORKSHEET_JOB_COL_DATA
DROP FUNCTION IF EXISTS insert_worksheet_job_col_data(integer, integer, integer, integer, text, text, text, text, text);
CREATE OR REPLACE FUNCTION insert_worksheet_job_col_data(v_job_id text, v_task_id text, v_tc_id integer, v_testplan_id integer, v_columns_main text, v_columns_old text, v_columns text, v_columnmapping_col text, v_rule_collection text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_worksheet_job_col_data (job_id, task_id, tc_id, testplan_id, columns_main, columns_old, columns, columnmapping_col, rule_collection) VALUES (v_job_id, v_task_id, v_tc_id, v_testplan_id, v_columns_main, v_columns_old, v_columns, v_columnmapping_col, v_rule_collection);
END;
$$;
-- DDL for Function SAVENEW_VIEWRULE
CREATE OR REPLACE FUNCTION savenew_viewrule(v_testplan_id integer, v_t_catalog_view_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_viewrule (testplan_id, t_catalog_view_id) VALUES (v_testplan_id, v_t_catalog_view_id);
END;
$$;
-- DDL for Function SAVE_DATA_STORE_ITEM
DROP FUNCTION IF EXISTS save_data_store_item(text, bytea, text, integer, text, integer);
CREATE OR REPLACE FUNCTION save_data_store_item(v_data_id text, v_data bytea, v_type text, v_parent_id text, v_description text, v_updatedby integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- An item is kept once under its parent (a task's id): saving it again replaces its data.
  UPDATE t_data_store_item SET data = v_data, type = v_type, description = v_description, updatedby = v_updatedby WHERE parent_id = v_parent_id AND data_id = v_data_id;
  IF NOT FOUND THEN
    INSERT INTO t_data_store_item (id, data_id, data, type, parent_id, description, updatedby) VALUES (nextval(pg_get_serial_sequence('t_data_store_item','id')), v_data_id, v_data, v_type, v_parent_id, v_description, v_updatedby);
  END IF;
END;
$$;
-- DDL for Function SAVE_NEW_CATALOG_RULE
CREATE OR REPLACE FUNCTION save_new_catalog_rule(v_rule_name text, v_rule_query_text text, v_description text, v_total_query text, v_column_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A rule the user writes on a column of a catalog view, kept under that view.
  INSERT INTO t_catalog_rules (view_id, rule_name, rule_query_text, description, total_query, column_id, is_user_created) VALUES ((SELECT min(c.view_id) FROM t_catalog_view_column c WHERE c.column_id = v_column_id), v_rule_name, v_rule_query_text, v_description, v_total_query, v_column_id, 1);
END;
$$;
-- DDL for Function SAVE_POWERBI_DATA
CREATE OR REPLACE FUNCTION save_powerbi_data(v_tc_id integer, v_id text, v_data bytea, v_filters bytea, v_filters_table_list bytea, v_model_type text, v_parent_id text, v_updatedby integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A node saved again replaces its row.
  DELETE FROM t_powerbi_data WHERE tc_id = v_tc_id AND id = v_id;
  INSERT INTO t_powerbi_data (tc_id, id, data, filters, filters_table_list, model_type, parent_id, updatedby) VALUES (v_tc_id, v_id, v_data, v_filters, v_filters_table_list, v_model_type, v_parent_id, v_updatedby);
END;
$$;
-- DDL for Function SAVE_POWERBI_DATA_RUN
DROP FUNCTION IF EXISTS save_powerbi_data_run(integer, integer, text, text, text, text, text, bytea, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, text, text, text, text, text, text, text, text, text, text);
CREATE OR REPLACE FUNCTION save_powerbi_data_run(v_tc_id integer, v_tc_run_id integer, v_id text, v_run_id text, v_model_type text, v_parent_id text, v_parent_run_id text, v_only_a_query bytea, v_only_b_query bytea, v_matched_query bytea, v_diff_query bytea, v_dup_a_query bytea, v_dup_b_query bytea, v_benchmark_data bytea, v_run_data bytea, v_benchmark_filters bytea, v_run_filters bytea, v_benchmark_page_list bytea, v_run_page_list bytea, v_benchmark_visual_list bytea, v_run_visual_list bytea, v_matched_data text, v_diff_data text, v_only_src_data text, v_only_tgt_data text, v_dup_src_data text, v_dup_tgt_data text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  INSERT INTO t_powerbi_data_run (tc_id, tc_run_id, id, run_id, model_type, parent_id, parent_run_id, only_a_query, only_b_query, matched_query, diff_query, dup_a_query, dup_b_query, benchmark_data, run_data, benchmark_filters, run_filters, benchmark_page_list, run_page_list, benchmark_visual_list, run_visual_list, matched_data, diff_data, only_src_data, only_tgt_data, dup_src_data, dup_tgt_data) VALUES (v_tc_id, v_tc_run_id, v_id, v_run_id, v_model_type, v_parent_id, v_parent_run_id, v_only_a_query, v_only_b_query, v_matched_query, v_diff_query, v_dup_a_query, v_dup_b_query, v_benchmark_data, v_run_data, v_benchmark_filters, v_run_filters, v_benchmark_page_list, v_run_page_list, v_benchmark_visual_list, v_run_visual_list, v_matched_data, v_diff_data, v_only_src_data, v_only_tgt_data, v_dup_src_data, v_dup_tgt_data);
END;
$$;
-- DDL for Function UPDATE_ALM_CONNECTIONS
CREATE OR REPLACE FUNCTION update_alm_connections(v_id integer, v_host text, v_protocol text, v_portnumber integer, v_username text, v_password text, v_domain text, v_project text, v_name text, v_created_by integer, v_updated_by integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_alm_connection SET host = v_host, protocol = v_protocol, portnumber = v_portnumber, username = v_username, password = v_password, domain = v_domain, project = v_project, name = v_name, created_by = v_created_by, updated_by = v_updated_by WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_BICONNECTIONS
CREATE OR REPLACE FUNCTION update_biconnections(v_id integer, v_name text, v_url text, v_impersonateuser text, v_isimpersonate integer, v_repositoryname text, v_mapping text, v_version text, v_actasuser text, v_isactas integer, v_con_type integer, v_sso_url text, v_sel_scripts bytea, v_bi_soft_type integer, v_sap_auth_type integer, v_bi_namespace text, v_sap_rest_url text, v_sap_sdk_type integer, v_obiee_service_ver integer, v_project text, v_port text, v_basic_username text, v_basic_password text, v_ms_auth_type integer, v_sso_cred_type integer, v_sso_username text, v_sso_password text, v_accesslevels text, v_settings text, v_application_id text, v_application_secret text, v_access_token text, v_token_expireson timestamp, v_token_cache bytea, v_token_duration integer, v_tenant_id text, v_app_type text, v_auth_type text, v_user_name text, v_password text, v_usepassword_vault integer, v_password_vaultid integer, v_vault_password text, v_useaccesstoken_tableau integer, v_useloginvalues integer, v_bi_sites text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_bi_connections SET name = v_name, url = v_url, impersonateuser = v_impersonateuser, isimpersonate = v_isimpersonate, repositoryname = v_repositoryname, mapping = v_mapping, version = v_version, actasuser = v_actasuser, isactas = v_isactas, con_type = v_con_type, sso_url = v_sso_url, sel_scripts = v_sel_scripts, bi_soft_type = v_bi_soft_type, sap_auth_type = v_sap_auth_type, bi_namespace = v_bi_namespace, sap_rest_url = v_sap_rest_url, sap_sdk_type = v_sap_sdk_type, obiee_service_ver = v_obiee_service_ver, project = v_project, port = v_port, basic_username = v_basic_username, basic_password = v_basic_password, ms_auth_type = v_ms_auth_type, sso_cred_type = v_sso_cred_type, sso_username = v_sso_username, sso_password = v_sso_password, accesslevels = v_accesslevels, settings = v_settings, application_id = v_application_id, application_secret = v_application_secret, access_token = v_access_token, token_expireson = v_token_expireson, token_cache = v_token_cache, token_duration = v_token_duration, tenant_id = v_tenant_id, app_type = v_app_type, auth_type = v_auth_type, user_name = v_user_name, password = v_password, usepassword_vault = v_usepassword_vault, password_vaultid = v_password_vaultid, vault_password = v_vault_password, useaccesstoken_tableau = v_useaccesstoken_tableau, useloginvalues = v_useloginvalues, bi_sites = v_bi_sites WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_BI_CATALOG
CREATE OR REPLACE FUNCTION update_bi_catalog(v_bi_conn_id integer, v_catalog_id integer, v_bi_catalog_prj1 bytea, v_bi_catalog_prj2 bytea, v_bi_catalog_wrk1 bytea, v_bi_catalog_wrk2 bytea, v_bi_catalog_wrk3 bytea, v_bi_catalog_view1 bytea, v_bi_catalog_view2 bytea, v_bi_catalog_view3 bytea, v_bi_catalog_subprj bytea, v_bi_conn_user text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_bi_catalog SET bi_conn_id = v_bi_conn_id, bi_catalog_prj1 = v_bi_catalog_prj1, bi_catalog_prj2 = v_bi_catalog_prj2, bi_catalog_wrk1 = v_bi_catalog_wrk1, bi_catalog_wrk2 = v_bi_catalog_wrk2, bi_catalog_wrk3 = v_bi_catalog_wrk3, bi_catalog_view1 = v_bi_catalog_view1, bi_catalog_view2 = v_bi_catalog_view2, bi_catalog_view3 = v_bi_catalog_view3, bi_catalog_subprj = v_bi_catalog_subprj, bi_conn_user = v_bi_conn_user WHERE catalog_id = v_catalog_id;
END;
$$;
-- DDL for Function UPDATE_BI_FAVOURITES
CREATE OR REPLACE FUNCTION update_bi_favourites(v_fav_id integer, v_bi_conn_id integer, v_user_id integer, v_favourites bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_bi_favourite SET bi_conn_id = v_bi_conn_id, user_id = v_user_id, favourites = v_favourites WHERE fav_id = v_fav_id;
END;
$$;
-- DDL for Function UPDATE_CATALOG_RULE
CREATE OR REPLACE FUNCTION update_catalog_rule(v_rule_id integer, v_rule_name text, v_rule_query_text text, v_description text, v_total_query text, v_column_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A rule edited without a column keeps its column.
  UPDATE t_catalog_rules SET rule_name = v_rule_name, rule_query_text = v_rule_query_text, description = v_description, total_query = v_total_query, column_id = COALESCE(NULLIF(v_column_id, 0), column_id) WHERE rule_id = v_rule_id;
END;
$$;
-- DDL for Function UPDATE_CATALOG_TC_RUN
DROP FUNCTION IF EXISTS update_catalog_tc_run(integer, integer, integer, text, integer, text, integer, text, integer, text, integer, timestamp, timestamp, integer, integer, timestamp, timestamp, integer, text, text, bytea, bytea, integer, text, text, integer, integer, integer, bytea, bytea, text, integer, integer, integer, integer, integer, bytea, bytea, text, integer, integer, bytea, bytea, bytea, text);
-- Returns the run's id (V_TC_RUN_ID), so the views' rows of the run are found by it.
DROP FUNCTION IF EXISTS update_catalog_tc_run(integer, integer, integer, text, integer, text, integer, text, integer, text, integer, timestamp, timestamp, text, integer, timestamp, timestamp, text, text, text, bytea, bytea, integer, text, text, integer, integer, integer, bytea, bytea, text, integer, integer, integer, integer, integer, bytea, bytea, text, integer, integer, bytea, bytea, bytea, text);
CREATE OR REPLACE FUNCTION update_catalog_tc_run(v_tc_id integer, INOUT v_tc_run_id integer, v_tp_id integer, v_tp_name text, v_tp_run_id integer, v_catalog_path text, v_conn_one_id integer, v_conn_one_user text, v_conn_two_id integer, v_conn_two_user text, v_pre_status integer, v_pre_start_time timestamp, v_pre_end_time timestamp, v_pre_error text, v_post_status integer, v_post_start_time timestamp, v_post_end_time timestamp, v_post_error text, v_page text, v_differences_data text, v_pre_data bytea, v_post_data bytea, v_runstatus integer, v_message text, v_object_type text, v_differences integer, v_pre_perm_status integer, v_post_perm_status integer, v_pre_perm_data bytea, v_post_perm_data bytea, v_perm_diff_data text, v_perm_differences integer, v_perm_runstatus integer, v_final_runstatus integer, v_pre_audit_status integer, v_post_audit_status integer, v_pre_audit_data bytea, v_post_audit_data bytea, v_audit_diff_data text, v_audit_differences integer, v_audit_runstatus integer, v_parameters bytea, v_disposition bytea, v_description bytea, v_workbook_defn text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A test case's run keeps its id on later saves of the run; a new one takes the next.
  IF COALESCE(v_tc_run_id, 0) = 0 THEN
    SELECT t.tc_run_id INTO v_tc_run_id FROM t_catalog_tc_run t WHERE t.tc_id = v_tc_id AND t.run_id = v_tp_run_id;
    IF COALESCE(v_tc_run_id, 0) = 0 THEN
      v_tc_run_id := nextval('t_catalog_tc_run_tc_run_id_seq');
    END IF;
  END IF;
  UPDATE t_catalog_tc_run SET tc_run_id = v_tc_run_id, tp_id = v_tp_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, catalog_path = v_catalog_path, conn_one_id = v_conn_one_id, conn_one_user = v_conn_one_user, conn_two_id = v_conn_two_id, conn_two_user = v_conn_two_user, pre_status = v_pre_status, pre_start_time = v_pre_start_time, pre_end_time = v_pre_end_time, pre_error = v_pre_error, post_status = v_post_status, post_start_time = v_post_start_time, post_end_time = v_post_end_time, post_error = v_post_error, page = v_page, differences_data = v_differences_data, pre_data = v_pre_data, post_data = v_post_data, runstatus = v_runstatus, message = v_message, object_type = v_object_type, differences = v_differences, pre_perm_status = v_pre_perm_status, post_perm_status = v_post_perm_status, pre_perm_data = v_pre_perm_data, post_perm_data = v_post_perm_data, perm_diff_data = v_perm_diff_data, perm_differences = v_perm_differences, perm_runstatus = v_perm_runstatus, final_runstatus = v_final_runstatus, pre_audit_status = v_pre_audit_status, post_audit_status = v_post_audit_status, pre_audit_data = v_pre_audit_data, post_audit_data = v_post_audit_data, audit_diff_data = v_audit_diff_data, audit_differences = v_audit_differences, audit_runstatus = v_audit_runstatus, parameters = v_parameters, disposition = v_disposition, description = v_description, workbook_defn = v_workbook_defn WHERE tc_id = v_tc_id AND run_id = v_tp_run_id;
  IF NOT FOUND THEN
    INSERT INTO t_catalog_tc_run (run_id, tc_id, tc_run_id, tp_id, tp_name, tp_run_id, catalog_path, conn_one_id, conn_one_user, conn_two_id, conn_two_user, pre_status, pre_start_time, pre_end_time, pre_error, post_status, post_start_time, post_end_time, post_error, page, differences_data, pre_data, post_data, runstatus, message, object_type, differences, pre_perm_status, post_perm_status, pre_perm_data, post_perm_data, perm_diff_data, perm_differences, perm_runstatus, final_runstatus, pre_audit_status, post_audit_status, pre_audit_data, post_audit_data, audit_diff_data, audit_differences, audit_runstatus, parameters, disposition, description, workbook_defn) VALUES (v_tp_run_id, v_tc_id, v_tc_run_id, v_tp_id, v_tp_name, v_tp_run_id, v_catalog_path, v_conn_one_id, v_conn_one_user, v_conn_two_id, v_conn_two_user, v_pre_status, v_pre_start_time, v_pre_end_time, v_pre_error, v_post_status, v_post_start_time, v_post_end_time, v_post_error, v_page, v_differences_data, v_pre_data, v_post_data, v_runstatus, v_message, v_object_type, v_differences, v_pre_perm_status, v_post_perm_status, v_pre_perm_data, v_post_perm_data, v_perm_diff_data, v_perm_differences, v_perm_runstatus, v_final_runstatus, v_pre_audit_status, v_post_audit_status, v_pre_audit_data, v_post_audit_data, v_audit_diff_data, v_audit_differences, v_audit_runstatus, v_parameters, v_disposition, v_description, v_workbook_defn);
  END IF;
  -- The run's workbook, read as the catalog views read the test case's benchmark.
  IF v_workbook_defn IS NOT NULL THEN
    PERFORM insert_update_tblu_catalog_xml(v_tc_id, v_tc_run_id, v_workbook_defn);
  END IF;
END;
$$;
-- DDL for Function UPDATE_DASHBOARD_TC_RUN
DROP FUNCTION IF EXISTS update_dashboard_tc_run(integer, integer, integer, text, integer, timestamp, timestamp, timestamp, timestamp, text, text, integer, text, integer, text, integer, bytea, text, integer, bytea, bytea, integer, text, text, bytea, text);
CREATE OR REPLACE FUNCTION update_dashboard_tc_run(v_tc_run_id integer, v_tp_id integer, v_bi_conn_id integer, v_bi_user text, v_runstatus integer, v_bm_start_time timestamp, v_bm_end_time timestamp, v_start_time timestamp, v_end_time timestamp, v_message text, v_pdf_files text, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_resultdata bytea, v_prompt_rs_status integer, v_prompt_rs_data bytea, v_metrics_data text, v_prompt_differences integer, v_benchmark_data bytea, v_prompt_bm_data bytea, v_run_type integer, v_format text, v_sla_time text, v_disposition bytea, v_meta_data text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testcase_run SET tp_id = v_tp_id, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, runstatus = v_runstatus, bm_start_time = v_bm_start_time, bm_end_time = v_bm_end_time, start_time = v_start_time, end_time = v_end_time, message = v_message, pdf_files = v_pdf_files, tc_id = v_tc_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, resultdata = v_resultdata, prompt_rs_status = v_prompt_rs_status, prompt_rs_data = v_prompt_rs_data, metrics_data = v_metrics_data, prompt_differences = v_prompt_differences, benchmark_data = v_benchmark_data, prompt_bm_data = v_prompt_bm_data, run_type = v_run_type, format = v_format, sla_time = v_sla_time, disposition = v_disposition, meta_data = v_meta_data WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_DATA_STORE_ITEM
CREATE OR REPLACE FUNCTION update_data_store_item(v_data_id text, v_data bytea, v_type text, v_parent_id integer, v_description text, v_updatedby integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_data_store_item SET data = v_data, type = v_type, parent_id = v_parent_id::text, description = v_description, updatedby = v_updatedby WHERE data_id = v_data_id;
END;
$$;
-- DDL for Function UPDATE_DB_CONNECTIONS
CREATE OR REPLACE FUNCTION update_db_connections(v_biconn_id integer, v_name text, v_path text, v_user_name text, v_password text, v_host text, v_port integer, v_sid text, v_service_name text, v_database text, v_db_type integer, v_driver_type integer, INOUT v_id integer, v_sqlserver_auth_type integer, v_isusagetracking integer, v_dsn text, v_driver text, v_driver_path text, v_owner_name text, v_ssl_mode text, v_is_workschema text, v_is_etl text, v_etl_userid integer, v_etl_containerid integer, v_etl_username text, v_etl_password text, v_etl_serverurl text, v_etl_jdbcurl text, v_additional_parameters text, v_usepassword_vault integer, v_password_vaultid integer, v_vault_password text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_db_connection SET biconn_id = v_biconn_id, name = v_name, path = v_path, user_name = v_user_name, password = v_password, host = v_host, port = v_port, sid = v_sid, service_name = v_service_name, database = v_database, db_type = v_db_type, driver_type = v_driver_type, sqlserver_auth_type = v_sqlserver_auth_type, isusagetracking = v_isusagetracking, dsn = v_dsn, driver = v_driver, driver_path = v_driver_path, owner_name = v_owner_name, ssl_mode = v_ssl_mode, is_workschema = v_is_workschema, is_etl = v_is_etl, etl_userid = v_etl_userid, etl_containerid = v_etl_containerid, etl_username = v_etl_username, etl_password = v_etl_password, etl_serverurl = v_etl_serverurl, etl_jdbcurl = v_etl_jdbcurl, additional_parameters = v_additional_parameters, usepassword_vault = v_usepassword_vault, password_vaultid = v_password_vaultid, vault_password = v_vault_password WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_DC_TC_RUN
DROP FUNCTION IF EXISTS update_dc_tc_run(integer, integer, text, integer, integer, text, integer, text, integer, integer, integer, text, bytea, bytea, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, timestamp, integer, bytea, bytea, bytea, bytea, bytea, bytea, bytea, text, text, text);
CREATE OR REPLACE FUNCTION update_dc_tc_run(v_tp_id integer, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_biconn_id_one integer, v_biconn_id_one_user text, v_biconn_id_two integer, v_biconn_id_two_user text, v_dbconn_id_one integer, v_dbconn_id_two integer, v_run_status integer, v_format text, v_message bytea, v_run_settings bytea, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_src_ext_start_time timestamp, v_src_ext_end_time timestamp, v_tgt_ext_start_time timestamp, v_tgt_ext_end_time timestamp, v_src_load_start_time timestamp, v_src_load_end_time timestamp, v_tgt_load_start_time timestamp, v_tgt_load_end_time timestamp, v_run_start_time timestamp, v_run_end_time timestamp, v_compare_start_time timestamp, v_compare_end_time timestamp, v_tc_run_id integer, v_disposition bytea, v_source_markups_data bytea, v_target_markups_data bytea, v_source_filters_data bytea, v_target_filters_data bytea, v_source_params_data bytea, v_target_params_data bytea, v_source_data bytea, v_target_data bytea, v_etl_testcase_run_details text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_dc_tc_run SET tc_id = v_tc_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, biconn_id_one = v_biconn_id_one, biconn_id_one_user = v_biconn_id_one_user, biconn_id_two = v_biconn_id_two, biconn_id_two_user = v_biconn_id_two_user, dbconn_id_one = v_dbconn_id_one, dbconn_id_two = v_dbconn_id_two, run_status = v_run_status, format = v_format, message = v_message, run_settings = v_run_settings, only_in_src_status = v_only_in_src_status, only_in_src_cnt = v_only_in_src_cnt, only_in_src_data = v_only_in_src_data, only_in_tgt_status = v_only_in_tgt_status, only_in_tgt_cnt = v_only_in_tgt_cnt, only_in_tgt_data = v_only_in_tgt_data, data_diff_status = v_data_diff_status, data_diff_cnt = v_data_diff_cnt, data_diff_data = v_data_diff_data, matched_data_status = v_matched_data_status, matched_data_cnt = v_matched_data_cnt, matched_data = v_matched_data, duplicate_source_status = v_duplicate_source_status, duplicate_source_cnt = v_duplicate_source_cnt, duplicate_source_data = v_duplicate_source_data, duplicate_target_status = v_duplicate_target_status, duplicate_target_cnt = v_duplicate_target_cnt, duplicate_target_data = v_duplicate_target_data, src_ext_start_time = v_src_ext_start_time, src_ext_end_time = v_src_ext_end_time, tgt_ext_start_time = v_tgt_ext_start_time, tgt_ext_end_time = v_tgt_ext_end_time, src_load_start_time = v_src_load_start_time, src_load_end_time = v_src_load_end_time, tgt_load_start_time = v_tgt_load_start_time, tgt_load_end_time = v_tgt_load_end_time, run_start_time = v_run_start_time, run_end_time = v_run_end_time, compare_start_time = v_compare_start_time, compare_end_time = v_compare_end_time, disposition = v_disposition, source_markups_data = v_source_markups_data, target_markups_data = v_target_markups_data, source_filters_data = v_source_filters_data, target_filters_data = v_target_filters_data, source_params_data = v_source_params_data, target_params_data = v_target_params_data, source_data = v_source_data, target_data = v_target_data, etl_testcase_run_details = v_etl_testcase_run_details WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_DC_TESTCASES
DROP FUNCTION IF EXISTS update_dc_testcases(integer, integer, integer, text, integer, text, integer, integer, text, text, text, text, text, bytea, bytea, text, text, text, integer, text, text, text, timestamp, timestamp, bytea, bytea, bytea, text, text, text, text, text, bytea, bytea, bytea, bytea, text, text, text, integer, text, text, text, text, timestamp, timestamp, integer, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, bytea, timestamp, timestamp, text, text, bytea, text, bytea, bytea, bytea, bytea, bytea, bytea, bytea, text, integer, integer, text, text, text, text, text, integer, text, integer, text, text, text, text, text, bytea, bytea);
CREATE OR REPLACE FUNCTION update_dc_testcases(v_tc_id integer, v_testplan_id integer, v_biconn_id_one integer, v_biconn_id_one_user text, v_biconn_id_two integer, v_biconn_id_two_user text, v_dbconn_id_one integer, v_dbconn_id_two integer, v_tc_type text, v_tc_compare_type text, v_source_name text, v_source_path text, v_source_data bytea, v_source_parameters bytea, v_source_ddl bytea, v_source_sap_report_cuid text, v_source_project_id text, v_source_workbook_id text, v_source_tab_user_id text, v_source_view_id text, v_source_tb_content_url text, v_source_site_id text, v_source_start_time timestamp, v_source_end_time timestamp, v_source_columns bytea, v_source_columns_main bytea, v_source_query_builder bytea, v_target_name text, v_target_path text, v_target_data bytea, v_target_table_name text, v_source_table_name text, v_target_parameters bytea, v_target_query bytea, v_target_datatypes bytea, v_target_ddl bytea, v_target_sap_report_cuid text, v_target_project_id text, v_target_workbook_id text, v_target_tab_user_id text, v_target_view_id text, v_target_tb_content_url text, v_target_site_id text, v_format text, v_target_start_time timestamp, v_target_end_time timestamp, v_status integer, v_mapping bytea, v_target_columns bytea, v_target_columns_main bytea, v_target_query_builder bytea, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_created_date timestamp, v_modified_date timestamp, v_owner_created text, v_owner_updated text, v_message bytea, v_model_type text, v_description bytea, v_source_markups_data bytea, v_target_markups_data bytea, v_source_filters_data bytea, v_target_filters_data bytea, v_source_params_data bytea, v_target_params_data bytea, v_source_datamodelxml text, v_refresh_source_reportdata integer, v_refresh_target_reportdata integer, v_data_resultset text, v_sourcebookmarkdata text, v_targetbookmarkdata text, v_targetbookmarkdisplayname text, v_sourcebookmarkdisplayname text, v_source_rls_model_id integer, v_source_rls_user_roles text, v_target_rls_model_id integer, v_target_rls_user_roles text, v_target_pagenames text, v_source_pagenames text, v_source_dataset_id text, v_target_dataset_id text, v_source_cordinates bytea, v_target_cordinates bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_dc_testcase SET testplan_id = v_testplan_id, biconn_id_one = v_biconn_id_one, biconn_id_one_user = v_biconn_id_one_user, biconn_id_two = v_biconn_id_two, biconn_id_two_user = v_biconn_id_two_user, dbconn_id_one = v_dbconn_id_one, dbconn_id_two = v_dbconn_id_two, tc_type = v_tc_type, tc_compare_type = v_tc_compare_type, source_name = v_source_name, source_path = v_source_path, source_data = v_source_data, source_parameters = v_source_parameters, source_ddl = v_source_ddl, source_sap_report_cuid = v_source_sap_report_cuid, source_project_id = v_source_project_id, source_workbook_id = v_source_workbook_id, source_tab_user_id = v_source_tab_user_id, source_view_id = v_source_view_id, source_tb_content_url = v_source_tb_content_url, source_site_id = v_source_site_id, source_start_time = v_source_start_time, source_end_time = v_source_end_time, source_columns = v_source_columns, source_columns_main = v_source_columns_main, source_query_builder = v_source_query_builder, target_name = v_target_name, target_path = v_target_path, target_data = v_target_data, target_table_name = v_target_table_name, source_table_name = v_source_table_name, target_parameters = v_target_parameters, target_query = v_target_query, target_datatypes = v_target_datatypes, target_ddl = v_target_ddl, target_sap_report_cuid = v_target_sap_report_cuid, target_project_id = v_target_project_id, target_workbook_id = v_target_workbook_id, target_tab_user_id = v_target_tab_user_id, target_view_id = v_target_view_id, target_tb_content_url = v_target_tb_content_url, target_site_id = v_target_site_id, format = v_format, target_start_time = v_target_start_time, target_end_time = v_target_end_time, status = v_status, mapping = v_mapping, target_columns = v_target_columns, target_columns_main = v_target_columns_main, target_query_builder = v_target_query_builder, only_in_src_query = v_only_in_src_query, only_in_target_query = v_only_in_target_query, data_diff_query = v_data_diff_query, matched_data_query = v_matched_data_query, duplicate_source_query = v_duplicate_source_query, duplicate_target_query = v_duplicate_target_query, created_date = v_created_date, modified_date = v_modified_date, owner_created = v_owner_created, owner_updated = v_owner_updated, message = v_message, model_type = v_model_type, description = v_description, source_markups_data = v_source_markups_data, target_markups_data = v_target_markups_data, source_filters_data = v_source_filters_data, target_filters_data = v_target_filters_data, source_params_data = v_source_params_data, target_params_data = v_target_params_data, source_datamodelxml = v_source_datamodelxml, refresh_source_reportdata = v_refresh_source_reportdata, refresh_target_reportdata = v_refresh_target_reportdata, data_resultset = v_data_resultset, sourcebookmarkdata = v_sourcebookmarkdata, targetbookmarkdata = v_targetbookmarkdata, targetbookmarkdisplayname = v_targetbookmarkdisplayname, sourcebookmarkdisplayname = v_sourcebookmarkdisplayname, source_rls_model_id = v_source_rls_model_id, source_rls_user_roles = v_source_rls_user_roles, target_rls_model_id = v_target_rls_model_id, target_rls_user_roles = v_target_rls_user_roles, target_pagenames = v_target_pagenames, source_pagenames = v_source_pagenames, source_dataset_id = v_source_dataset_id, target_dataset_id = v_target_dataset_id, source_cordinates = v_source_cordinates, target_cordinates = v_target_cordinates WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_EMAIL_TEMPLATES
CREATE OR REPLACE FUNCTION update_email_templates(v_id integer, v_tp_type integer, v_email_template text, v_summary_template text, v_sub_template text, v_sub_fail_template text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_email_template SET tp_type = v_tp_type, email_template = v_email_template, summary_template = v_summary_template, sub_template = v_sub_template, sub_fail_template = v_sub_fail_template WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_FT_TESTCASE_RUN
CREATE OR REPLACE FUNCTION update_ft_testcase_run(v_bi_user text, v_runstatus integer, v_end_time timestamp, v_message text, v_tcjson text, v_tc_run_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_ft_testcase_run SET bi_user = v_bi_user, runstatus = v_runstatus, end_time = v_end_time, message = v_message, tcjson = v_tcjson WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_FUNCTIONAL_TESTCASE
CREATE OR REPLACE FUNCTION update_functional_testcase(v_tc_id integer, v_tp_id integer, v_tp_name text, v_conn_id integer, v_user_name text, v_diagramxml text, v_description text, v_tcjson text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_functional_testcase SET tp_id = v_tp_id, tp_name = v_tp_name, conn_id = v_conn_id, conn_user = v_user_name, diagramxml = v_diagramxml, description = v_description, tcjson = v_tcjson WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_GROUPS
CREATE OR REPLACE FUNCTION update_groups(v_group_id integer, v_group_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_groups SET group_name = v_group_name WHERE group_id = v_group_id;
END;
$$;
-- DDL for Function UPDATE_LDAP_CONNECTIONS
CREATE OR REPLACE FUNCTION update_ldap_connections(v_id integer, v_host text, v_portnumber integer, v_authtype integer, v_username text, v_password text, v_basedn text, v_userdn text, v_name text, v_created_by integer, v_updated_by integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_ldap_connection SET host = v_host, portnumber = v_portnumber, authtype = v_authtype, username = v_username, password = v_password, basedn = v_basedn, userdn = v_userdn, name = v_name, created_by = v_created_by, updated_by = v_updated_by WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_METADATA_MODEL
CREATE OR REPLACE FUNCTION update_metadata_model(v_id integer, v_xml bytea, v_name text, v_tables text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_metadata_model SET xml = v_xml, name = v_name, tables = v_tables, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_METADATA_RULES
CREATE OR REPLACE FUNCTION update_metadata_rules(v_rule_id integer, v_rule_guid text, v_rule_name text, v_description text, v_is_active text, v_is_custom text, v_non_complaint_ex bytea, v_complaint_ex bytea, v_estimated_fix_time integer, v_created_date timestamp, v_updated_date timestamp, v_rule_type text, v_rule_severity text, v_rule_tag text, v_rule_query bytea, v_rule_model integer, v_rule_bi_tool text, v_rule_bi_obj_type text, v_created_by text, v_updated_by text, v_rule_failure_type text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_metadata_rule SET rule_guid = NULLIF(v_rule_guid,'')::integer, rule_name = v_rule_name, description = v_description, is_active = v_is_active, is_custom = v_is_custom, non_complaint_ex = v_non_complaint_ex, complaint_ex = v_complaint_ex, estimated_fix_time = v_estimated_fix_time, created_date = v_created_date, updated_date = v_updated_date, rule_type = v_rule_type, rule_severity = v_rule_severity, rule_tag = v_rule_tag, rule_query = v_rule_query, rule_model = v_rule_model, rule_bi_tool = v_rule_bi_tool, rule_bi_obj_type = v_rule_bi_obj_type, created_by = v_created_by, updated_by = v_updated_by, rule_failure_type = v_rule_failure_type WHERE rule_id = v_rule_id;
END;
$$;
-- DDL for Function UPDATE_METADATA_VIEWS
CREATE OR REPLACE FUNCTION update_metadata_views(v_view_guid text, v_view_name text, v_created_date timestamp, v_updated_date timestamp, v_query_sql bytea, v_bi_tool text, v_base_xmlpath text, v_sample_content text, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_metadata_view SET view_name = v_view_name, created_date = v_created_date, updated_date = v_updated_date, query_sql = v_query_sql, bi_tool = v_bi_tool, base_xml_path = v_base_xmlpath, sample_content = v_sample_content, created_by = v_created_by, updated_by = v_updated_by WHERE view_guid = v_view_guid::integer;
END;
$$;
-- DDL for Function UPDATE_PBI_PAGES
CREATE OR REPLACE FUNCTION update_pbi_pages(v_testcase_id integer, v_testcase_run_id integer, v_page_obj_id text, v_page_name text, v_page_displayname text, v_page_json text, v_filters_json text, v_page_id integer, v_config_json text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_pbi_page SET testcase_id = v_testcase_id, testcase_run_id = v_testcase_run_id::integer, page_obj_id = v_page_obj_id, page_name = v_page_name, page_displayname = v_page_displayname, page_json = v_page_json, filters_json = v_filters_json, config_json = v_config_json WHERE page_id = v_page_id;
END;
$$;
-- DDL for Function UPDATE_PBI_VISUALS
DROP FUNCTION IF EXISTS update_pbi_visuals(text, integer, integer, text, text, text, text, text);
CREATE OR REPLACE FUNCTION update_pbi_visuals(v_visual_id integer, v_testcase_id integer, v_testcase_run_id integer, v_page_obj_id text, v_filters_json text, v_config_json text, v_query_json text, v_datatransform_json text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_pbi_visual SET testcase_id = v_testcase_id, testcase_run_id = v_testcase_run_id::integer, page_obj_id = v_page_obj_id, filters_json = v_filters_json, config_json = v_config_json, query_json = v_query_json, datatransform_json = v_datatransform_json WHERE visual_id = v_visual_id;
END;
$$;
-- DDL for Function UPDATE_PHYQUERY_TC_RUN
CREATE OR REPLACE FUNCTION update_phyquery_tc_run(v_tc_run_id integer, v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_report_path text, v_report_name text, v_dashboard text, v_subject_area text, v_bi_conn_id integer, v_bi_conn_user text, v_reportxml_cmp_status integer, v_phyquery_cmp_status integer, v_logquery_cmp_status integer, v_reportxml_bm bytea, v_reportxml_rs bytea, v_reportxml_diff integer, v_phyquery_bm bytea, v_phyquery_rs bytea, v_phyquery_diff integer, v_logquery_bm bytea, v_logquery_rs bytea, v_logquery_diff integer, v_start_time timestamp, v_end_time timestamp, v_bm_start_time timestamp, v_bm_end_time timestamp, v_message text, v_parameters text, v_disposition bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_phyquery_tc_run SET tp_id = v_tp_id, tp_name = v_tp_name, tc_id = v_tc_id, tp_run_id = v_tp_run_id, report_path = v_report_path, report_name = v_report_name, dashboard = v_dashboard, subject_area = v_subject_area, bi_conn_id = v_bi_conn_id, bi_conn_user = v_bi_conn_user, reportxml_cmp_status = v_reportxml_cmp_status, phyquery_cmp_status = v_phyquery_cmp_status, logquery_cmp_status = v_logquery_cmp_status, reportxml_bm = v_reportxml_bm, reportxml_rs = v_reportxml_rs, reportxml_diff = v_reportxml_diff, phyquery_bm = v_phyquery_bm, phyquery_rs = v_phyquery_rs, phyquery_diff = v_phyquery_diff, logquery_bm = v_logquery_bm, logquery_rs = v_logquery_rs, logquery_diff = v_logquery_diff, start_time = v_start_time, end_time = v_end_time, bm_start_time = v_bm_start_time, bm_end_time = v_bm_end_time, message = v_message, parameters = v_parameters, disposition = v_disposition WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_PHYQUERY_TESTCASES
CREATE OR REPLACE FUNCTION update_phyquery_testcases(v_tc_id integer, v_tp_id integer, v_tp_name text, v_report_path text, v_report_name text, v_dashboard text, v_subject_area text, v_conn_id integer, v_user_name text, v_repxml_benchmark_data bytea, v_phyqry_benchmark_data bytea, v_logqry_benchmark_data bytea, v_repxml_benchmark_status integer, v_phyqry_benchmark_status integer, v_logqry_benchmark_status integer, v_start_time timestamp, v_end_time timestamp, v_parameters text, v_message text, v_description bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_phyquery_testcase SET tp_id = v_tp_id, tp_name = v_tp_name, report_path = v_report_path, report_name = v_report_name, dashboard = v_dashboard, subject_area = v_subject_area, conn_id = v_conn_id, user_name = v_user_name, repxml_benchmark_data = v_repxml_benchmark_data, phyqry_benchmark_data = v_phyqry_benchmark_data, logqry_benchmark_data = v_logqry_benchmark_data, repxml_benchmark_status = v_repxml_benchmark_status, phyqry_benchmark_status = v_phyqry_benchmark_status, logqry_benchmark_status = v_logqry_benchmark_status, start_time = v_start_time, end_time = v_end_time, parameters = v_parameters, message = v_message, description = v_description WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_POWERBIVISUAL_RULES
CREATE OR REPLACE FUNCTION update_powerbivisual_rules(v_rule_id integer, v_rule_name text, v_rule_query bytea, v_bad_data_flag boolean, v_description text, v_is_enabled boolean)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbivisual_rule SET rule_name = v_rule_name, rule_query = v_rule_query, bad_data_flag = v_bad_data_flag, description = v_description, is_enabled = v_is_enabled WHERE rule_id = v_rule_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_APPLYALLSETTINGS
CREATE OR REPLACE FUNCTION update_powerbi_applyallsettings(v_tp_id integer, v_get_report_pdf text, v_get_page_pdf text, v_get_report_filters text, v_get_page_filters text, v_get_visual_filters text, v_compare_report_filters text, v_compare_page_filters text, v_compare_visual_filters text, v_get_visual_data text, v_comp_visual_list text, v_comp_page_list text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbi_applyallsetting SET get_report_pdf = v_get_report_pdf, get_page_pdf = v_get_page_pdf, get_report_filters = v_get_report_filters, get_page_filters = v_get_page_filters, get_visual_filters = v_get_visual_filters, compare_report_filters = v_compare_report_filters, compare_page_filters = v_compare_page_filters, compare_visual_filters = v_compare_visual_filters, get_visual_data = v_get_visual_data, comp_visual_list = v_comp_visual_list, comp_page_list = v_comp_page_list WHERE tp_id = v_tp_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_TC_MAPPING
CREATE OR REPLACE FUNCTION update_powerbi_tc_mapping(v_tc_id integer, v_mapping_name text, v_mapping_reportid text, v_mapping_workspacename text, v_mapping_groupid text, v_mapping_embedurl text, v_mapping_connectionid integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbi_test_case SET mapping_name = v_mapping_name, mapping_reportid = v_mapping_reportid, mapping_workspacename = v_mapping_workspacename, mapping_groupid = v_mapping_groupid, mapping_embedurl = v_mapping_embedurl, mapping_connectionid = v_mapping_connectionid WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_TC_RUN
DROP FUNCTION IF EXISTS update_powerbi_tc_run(integer, integer, text, integer, integer, integer, text, integer, integer, text, timestamp, timestamp, text, integer, bytea, bytea, bytea, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, bytea, bytea, bytea, bytea, integer, double precision, text);
CREATE OR REPLACE FUNCTION update_powerbi_tc_run(v_tc_run_id integer, v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_final_run_status integer, v_result_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, v_run_settings bytea, v_benchmark_data bytea, v_benchmarkfilters_data bytea, v_ignore_data_diff text, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_source_table_name text, v_target_table_name text, v_filters_data bytea, v_page_list_data bytea, v_benchmark_page_list_data bytea, v_benchmark_visual_list_data bytea, v_visual_list_data bytea, v_parent_runid integer, v_load_time double precision, v_rls_user_list text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbi_tc_run SET tp_id = v_tp_id, tp_name = v_tp_name, tc_id = v_tc_id, tp_run_id = v_tp_run_id, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, run_status = v_run_status, final_run_status = v_final_run_status, result_data = v_result_data, start_time = v_start_time, end_time = v_end_time, message = v_message, differences = v_differences, run_settings = v_run_settings, benchmark_data = v_benchmark_data, benchmarkfilters_data = v_benchmarkfilters_data, ignore_data_diff = v_ignore_data_diff, only_in_src_status = v_only_in_src_status, only_in_src_cnt = v_only_in_src_cnt, only_in_src_data = v_only_in_src_data, only_in_tgt_status = v_only_in_tgt_status, only_in_tgt_cnt = v_only_in_tgt_cnt, only_in_tgt_data = v_only_in_tgt_data, data_diff_status = v_data_diff_status, data_diff_cnt = v_data_diff_cnt, data_diff_data = v_data_diff_data, matched_data_status = v_matched_data_status, matched_data_cnt = v_matched_data_cnt, matched_data = v_matched_data, duplicate_source_status = v_duplicate_source_status, duplicate_source_cnt = v_duplicate_source_cnt, duplicate_source_data = v_duplicate_source_data, duplicate_target_status = v_duplicate_target_status, duplicate_target_cnt = v_duplicate_target_cnt, duplicate_target_data = v_duplicate_target_data, only_in_src_query = v_only_in_src_query, only_in_target_query = v_only_in_target_query, data_diff_query = v_data_diff_query, matched_data_query = v_matched_data_query, duplicate_source_query = v_duplicate_source_query, duplicate_target_query = v_duplicate_target_query, source_table_name = v_source_table_name, target_table_name = v_target_table_name, filters_data = v_filters_data, page_list_data = v_page_list_data, benchmark_page_list_data = v_benchmark_page_list_data, benchmark_visual_list_data = v_benchmark_visual_list_data, visual_list_data = v_visual_list_data, parent_runid = v_parent_runid, load_time = v_load_time, rls_user_list = v_rls_user_list WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_TESTCASE
CREATE OR REPLACE FUNCTION update_powerbi_testcase(v_tc_id integer, v_tp_id integer, v_conn_id integer, v_user_name text, v_tcjson text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  -- A report's name and description, which the plan's reload reads from their columns, are kept
  -- as its saved JSON carries them (a workspace's update sends no JSON and keeps its own).
  UPDATE t_powerbi_testcase SET tp_id = v_tp_id, conn_id = v_conn_id, conn_user = v_user_name, tcjson = v_tcjson, name = COALESCE(NULLIF(v_tcjson, '')::json ->> 'Name', name), description = COALESCE(NULLIF(v_tcjson, '')::json ->> 'Description', description) WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_TESTCASE_RUN
CREATE OR REPLACE FUNCTION update_powerbi_testcase_run(v_tc_run_id integer, v_run_status integer, v_final_run_status integer, v_start_time timestamp, v_end_time timestamp, v_tcjson text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbi_testcase_run SET run_status = v_run_status, final_run_status = v_final_run_status, start_time = v_start_time, end_time = v_end_time, tcjson = v_tcjson WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_POWERBI_TEST_CASES
DROP FUNCTION IF EXISTS update_powerbi_test_cases(integer, integer, text, text, integer, text, integer, bytea, bytea, timestamp, timestamp, text, integer, text, integer, text, integer, text, text, text, text, text, text, text, text, text, text, text, text, bytea, text, text, bytea, text, integer, text, text, text);
DROP FUNCTION IF EXISTS update_powerbi_test_cases(integer, integer, text, text, integer, text, integer, bytea, bytea, timestamp, timestamp, text, integer, text, integer, text, integer, text, text, text, text, text, text, text, text, text, text, text, text, bytea, text, bytea, bytea, text, integer, text, text, text);
CREATE OR REPLACE FUNCTION update_powerbi_test_cases(v_tc_id integer, v_tp_id integer, v_tp_name text, v_report_path text, v_conn_id integer, v_user_name text, v_access integer, v_benchmark_data bytea, v_run_settings bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_final_status integer, v_model_type text, v_group_id text, v_report_id text, v_page_id text, v_visual_id text, v_dataset_id text, v_is_missing text, v_get_report_pdf text, v_get_page_pdf text, v_get_report_filters text, v_compare_report_filters text, v_get_page_filters text, v_compare_page_filters text, v_get_visual_filters text, v_get_visual_data text, v_comp_visual_list text, v_comp_page_list text, v_compare_visual_filters text, v_page_list_json bytea, v_visual_list_json bytea, v_title text, v_visualtype text, v_name text, v_filters_data bytea, v_userroles_data bytea, v_filters_edited text, v_slicers_data bytea, v_description bytea, v_data_resultset text, v_refresh_reportdata integer, v_parent_id integer, v_embed_url text, v_web_url text, v_load_time double precision, v_noofusers integer, v_filterstablelist bytea, v_bookmarkdata text, v_apply_bookmark text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_powerbi_test_case SET tp_id = v_tp_id, tp_name = v_tp_name, report_path = v_report_path, conn_id = v_conn_id, user_name = v_user_name, access = v_access, benchmark_data = v_benchmark_data, run_settings = v_run_settings, start_time = v_start_time, end_time = v_end_time, message = v_message, final_status = v_final_status, model_type = v_model_type, group_id = v_group_id, report_id = v_report_id, page_id = v_page_id, visual_id = v_visual_id, dataset_id = v_dataset_id, is_missing = v_is_missing, get_report_pdf = v_get_report_pdf, get_page_pdf = v_get_page_pdf, get_report_filters = v_get_report_filters, compare_report_filters = v_compare_report_filters, get_page_filters = v_get_page_filters, compare_page_filters = v_compare_page_filters, get_visual_filters = v_get_visual_filters, get_visual_data = v_get_visual_data, comp_visual_list = v_comp_visual_list, comp_page_list = v_comp_page_list, compare_visual_filters = v_compare_visual_filters, page_list_json = v_page_list_json, visual_list_json = v_visual_list_json, title = v_title, visualtype = v_visualtype, name = v_name, filters_data = v_filters_data, userroles_data = v_userroles_data, filters_edited = v_filters_edited, slicers_data = v_slicers_data, description = v_description, data_resultset = v_data_resultset, refresh_reportdata = v_refresh_reportdata, parent_id = v_parent_id, embed_url = v_embed_url, web_url = v_web_url, load_time = v_load_time, noofusers = v_noofusers, filterstablelist = v_filterstablelist, bookmarkdata = v_bookmarkdata, apply_bookmark = v_apply_bookmark WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_REPORT_TC_RUN
DROP FUNCTION IF EXISTS update_report_tc_run(integer, integer, text, integer, integer, integer, text, integer, text, timestamp, timestamp, text, integer, text, bytea, integer, bytea, integer, integer, bytea, integer, bytea, bytea, bytea, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea);
DROP FUNCTION IF EXISTS update_report_tc_run(integer, integer, text, integer, integer, integer, text, integer, bytea, timestamp, timestamp, text, integer, text, bytea, integer, bytea, integer, integer, bytea, integer, bytea, bytea, bytea, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea);
CREATE OR REPLACE FUNCTION update_report_tc_run(v_tc_run_id integer, v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_result_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, v_format text, v_run_settings bytea, v_reportxml_run_status integer, v_reportxml_rs_data bytea, v_reportxml_differences integer, v_logquery_run_status integer, v_logquery_rs_data bytea, v_logquery_differences integer, v_benchmark_data bytea, v_catalog_benchmark_data bytea, v_logical_benchmark_data bytea, v_ignore_data_diff text, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_source_table_name text, v_target_table_name text, v_disposition bytea, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_filters_bm_data bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_report_tc_run SET tp_id = v_tp_id, tp_name = v_tp_name, tc_id = v_tc_id, tp_run_id = v_tp_run_id, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, run_status = v_run_status, result_data = v_result_data, start_time = v_start_time, end_time = v_end_time, message = v_message, differences = v_differences, format = v_format, run_settings = v_run_settings, reportxml_run_status = v_reportxml_run_status, reportxml_rs_data = v_reportxml_rs_data, reportxml_differences = v_reportxml_differences, logquery_run_status = v_logquery_run_status, logquery_rs_data = v_logquery_rs_data, logquery_differences = v_logquery_differences, benchmark_data = v_benchmark_data, catalog_benchmark_data = v_catalog_benchmark_data, logical_benchmark_data = v_logical_benchmark_data, ignore_data_diff = v_ignore_data_diff, only_in_src_status = v_only_in_src_status, only_in_src_cnt = v_only_in_src_cnt, only_in_src_data = v_only_in_src_data, only_in_tgt_status = v_only_in_tgt_status, only_in_tgt_cnt = v_only_in_tgt_cnt, only_in_tgt_data = v_only_in_tgt_data, data_diff_status = v_data_diff_status, data_diff_cnt = v_data_diff_cnt, data_diff_data = v_data_diff_data, matched_data_status = v_matched_data_status, matched_data_cnt = v_matched_data_cnt, matched_data = v_matched_data, duplicate_source_status = v_duplicate_source_status, duplicate_source_cnt = v_duplicate_source_cnt, duplicate_source_data = v_duplicate_source_data, duplicate_target_status = v_duplicate_target_status, duplicate_target_cnt = v_duplicate_target_cnt, duplicate_target_data = v_duplicate_target_data, only_in_src_query = v_only_in_src_query, only_in_target_query = v_only_in_target_query, data_diff_query = v_data_diff_query, matched_data_query = v_matched_data_query, duplicate_source_query = v_duplicate_source_query, duplicate_target_query = v_duplicate_target_query, source_table_name = COALESCE(v_source_table_name, source_table_name), target_table_name = COALESCE(v_target_table_name, target_table_name), disposition = v_disposition, markups_data = v_markups_data, filters_data = v_filters_data, params_data = v_params_data, filters_bm_data = v_filters_bm_data WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_RULE_FAILURES
DROP FUNCTION IF EXISTS update_rule_failures(text, integer, integer, integer, integer, integer, bytea, text, integer, timestamp, timestamp, text, text);
CREATE OR REPLACE FUNCTION update_rule_failures(v_failure_id integer, v_ts_id integer, v_ts_run_id integer, v_bi_conn_id integer, v_rule_id text, v_ts_obj_id integer, v_failure_xml bytea, v_message text, v_status integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_rule_failure SET ts_id = v_ts_id, ts_run_id = v_ts_run_id, bi_conn_id = v_bi_conn_id, rule_id = v_rule_id::integer, ts_obj_id = v_ts_obj_id, failure_xml = v_failure_xml, message = v_message, status = v_status, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE failure_id = v_failure_id::text;
END;
$$;
-- DDL for Function UPDATE_SECURITY_POWERBI
CREATE OR REPLACE FUNCTION update_security_powerbi(v_id integer, v_modelname text, v_description text, v_updated_by integer, v_roles bytea, v_userlist bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_security_powerbi SET modelname = v_modelname, description = v_description, updated_by = v_updated_by, roles = v_roles, userlist = v_userlist, updated_date = now() WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_SECURITY_TC_RUN
DROP FUNCTION IF EXISTS update_security_tc_run(integer, text, integer, integer, integer, text, integer, integer, text, bytea, timestamp, timestamp, text, integer, integer, bytea);
CREATE OR REPLACE FUNCTION update_security_tc_run(v_tp_id integer, v_tp_name text, v_tc_id integer, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_run_status integer, v_status integer, v_result_data bytea, v_benchmark_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_differences integer, v_tc_run_id integer, v_disposition bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_security_tc_run SET tp_id = v_tp_id, tp_name = v_tp_name, tc_id = v_tc_id, tp_run_id = v_tp_run_id, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, run_status = v_run_status, status = v_status, result_data = v_result_data, benchmark_data = v_benchmark_data, start_time = v_start_time, end_time = v_end_time, message = v_message, differences = v_differences, disposition = v_disposition WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_SECURITY_TESTCASES
CREATE OR REPLACE FUNCTION update_security_testcases(v_tc_id integer, v_tp_id integer, v_tp_name text, v_conn_id integer, v_user_name text, v_account_name text, v_account_type text, v_account_id text, v_account_cuid text, v_access integer, v_benchmark_data bytea, v_start_time timestamp, v_end_time timestamp, v_message text, v_description bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_security_testcase SET tp_id = v_tp_id, tp_name = v_tp_name, conn_id = v_conn_id, user_name = v_user_name, account_name = v_account_name, account_type = v_account_type, account_id = v_account_id, account_cuid = v_account_cuid, access = v_access, benchmark_data = v_benchmark_data, start_time = v_start_time, end_time = v_end_time, message = v_message, description = v_description WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_SERVER_URL
CREATE OR REPLACE FUNCTION update_server_url(v_id integer, v_server_url text, v_micro_server_url text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_server_url SET server_url = v_server_url, micro_server_url = v_micro_server_url WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_SMTP_SETTINGS
CREATE OR REPLACE FUNCTION update_smtp_settings(v_id integer, v_smtp_user_id integer, v_smtp_server text, v_smtp_port integer, v_smtp_username text, v_smtp_password text, v_smtp_timeout integer, v_smtp_enable_ssl text, v_smtp_updated_by text, v_smtp_auth_type integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_smtp_setting SET smtp_user_id = v_smtp_user_id, smtp_server = v_smtp_server, smtp_port = v_smtp_port, smtp_username = v_smtp_username, smtp_password = v_smtp_password, smtp_timeout = v_smtp_timeout, smtp_enable_ssl = v_smtp_enable_ssl, smtp_updated_by = v_smtp_updated_by, smtp_auth_type = v_smtp_auth_type WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_SSO_CONNECTIONS
CREATE OR REPLACE FUNCTION update_sso_connections(v_id integer, v_conjur_name text, v_conjur_account text, v_conjur_auth_login text, v_conjur_auth_apikey text, v_conjur_app_url text, v_conjur_auth_url text, v_conjur_service_url text, v_conjur_sslcert_base64 text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_sso_connection SET conjur_name = v_conjur_name, conjur_account = v_conjur_account, conjur_auth_login = v_conjur_auth_login, conjur_auth_apikey = v_conjur_auth_apikey, conjur_app_url = v_conjur_app_url, conjur_auth_url = v_conjur_auth_url, conjur_service_url = v_conjur_service_url, conjur_sslcert_base64 = v_conjur_sslcert_base64 WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_STRESS_TC_RUN
CREATE OR REPLACE FUNCTION update_stress_tc_run(v_tc_run_id integer, v_tp_id integer, v_tc_id integer, v_tp_name text, v_tp_run_id integer, v_bi_conn_id integer, v_bi_user text, v_page_path text, v_page text, v_model_type integer, v_parameters bytea, v_noofruns integer, v_runstatus1 integer, v_avg_time_run1 text, v_total_timeout1 text, v_min_time_run1 text, v_max_time_run1 text, v_total_run1 text, v_message1 text, v_byte_sec1 double precision, v_webresponsecodes1 text, v_login_failures_run1 integer, v_runstatus2 integer, v_avg_time_run2 text, v_total_timeout2 text, v_min_time_run2 text, v_max_time_run2 text, v_total_run2 text, v_message2 text, v_byte_sec2 double precision, v_webresponsecodes2 text, v_login_failures_run2 integer, v_runstatus3 integer, v_avg_time_run3 text, v_total_timeout3 text, v_min_time_run3 text, v_max_time_run3 text, v_total_run3 text, v_message3 text, v_byte_sec3 double precision, v_webresponsecodes3 text, v_login_failures_run3 integer, v_runstatus4 integer, v_avg_time_run4 text, v_total_timeout4 text, v_min_time_run4 text, v_max_time_run4 text, v_total_run4 text, v_message4 text, v_byte_sec4 double precision, v_webresponsecodes4 text, v_login_failures_run4 integer, v_runstatus5 integer, v_avg_time_run5 text, v_total_timeout5 text, v_min_time_run5 text, v_max_time_run5 text, v_total_run5 text, v_message5 text, v_byte_sec5 double precision, v_webresponsecodes5 text, v_login_failures_run5 integer, v_description bytea, v_disposition bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_stress_tc_run SET tp_id = v_tp_id, tc_id = v_tc_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, page_path = v_page_path, page = v_page, model_type = v_model_type, parameters = v_parameters, noofruns = v_noofruns, runstatus1 = v_runstatus1, avg_time_run1 = v_avg_time_run1, total_timeout1 = v_total_timeout1, min_time_run1 = v_min_time_run1, max_time_run1 = v_max_time_run1, total_run1 = v_total_run1, message1 = v_message1, byte_sec1 = v_byte_sec1, webresponsecodes1 = v_webresponsecodes1, login_failures_run1 = v_login_failures_run1, runstatus2 = v_runstatus2, avg_time_run2 = v_avg_time_run2, total_timeout2 = v_total_timeout2, min_time_run2 = v_min_time_run2, max_time_run2 = v_max_time_run2, total_run2 = v_total_run2, message2 = v_message2, byte_sec2 = v_byte_sec2, webresponsecodes2 = v_webresponsecodes2, login_failures_run2 = v_login_failures_run2, runstatus3 = v_runstatus3, avg_time_run3 = v_avg_time_run3, total_timeout3 = v_total_timeout3, min_time_run3 = v_min_time_run3, max_time_run3 = v_max_time_run3, total_run3 = v_total_run3, message3 = v_message3, byte_sec3 = v_byte_sec3, webresponsecodes3 = v_webresponsecodes3, login_failures_run3 = v_login_failures_run3, runstatus4 = v_runstatus4, avg_time_run4 = v_avg_time_run4, total_timeout4 = v_total_timeout4, min_time_run4 = v_min_time_run4, max_time_run4 = v_max_time_run4, total_run4 = v_total_run4, message4 = v_message4, byte_sec4 = v_byte_sec4, webresponsecodes4 = v_webresponsecodes4, login_failures_run4 = v_login_failures_run4, runstatus5 = v_runstatus5, avg_time_run5 = v_avg_time_run5, total_timeout5 = v_total_timeout5, min_time_run5 = v_min_time_run5, max_time_run5 = v_max_time_run5, total_run5 = v_total_run5, message5 = v_message5, byte_sec5 = v_byte_sec5, webresponsecodes5 = v_webresponsecodes5, login_failures_run5 = v_login_failures_run5, description = v_description, disposition = v_disposition WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_SUBJECTAREA_TC_RUN
CREATE OR REPLACE FUNCTION update_subjectarea_tc_run(v_tc_run_id integer, v_tp_id integer, v_tp_name text, v_tp_run_id integer, v_subject_area text, v_bi_conn_id integer, v_bi_conn_user text, v_start_time timestamp, v_end_time timestamp, v_sa_test_type text, v_sa_test_details bytea, v_logical_query bytea, v_physical_query bytea, v_physical_query_status integer, v_result_data bytea, v_result_data_status integer, v_message bytea, v_disposition bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_subjectarea_tc_run SET tp_id = v_tp_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, subject_area = v_subject_area, bi_conn_id = v_bi_conn_id, bi_conn_user = v_bi_conn_user, start_time = v_start_time, end_time = v_end_time, sa_test_type = v_sa_test_type, sa_test_details = v_sa_test_details, logical_query = v_logical_query, physical_query = v_physical_query, physical_query_status = v_physical_query_status, result_data = v_result_data, result_data_status = v_result_data_status, message = v_message, disposition = v_disposition WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_SUBJECTAREA_TESTCASES
CREATE OR REPLACE FUNCTION update_subjectarea_testcases(v_tc_id integer, v_tp_id integer, v_tp_name text, v_bi_conn_id integer, v_bi_conn_user text, v_subject_area text, v_start_time timestamp, v_end_time timestamp, v_selected_sa_items bytea, v_description bytea)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_subjectarea_testcase SET tp_id = v_tp_id, tp_name = v_tp_name, bi_conn_id = v_bi_conn_id, bi_conn_user = v_bi_conn_user, subject_area = v_subject_area, start_time = v_start_time, end_time = v_end_time, selected_sa_items = v_selected_sa_items, description = v_description WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_TESTCASES
CREATE OR REPLACE FUNCTION update_testcases(v_tp_id integer, v_tp_name text, v_conn_id integer, v_user_name text, v_tp_mes text, v_page_path text, v_page_name text, v_access integer, v_start_time timestamp, v_end_time timestamp, v_parameters bytea, v_benchmark_data bytea, v_tc_id integer, v_model_type integer, v_sla_time text, v_format text, v_prompt_bm_data bytea, v_final_status integer, v_clientstate_xml bytea, v_prompt_bm_status integer, v_selectors_data bytea, v_benchmark_type integer, v_sap_report_cuid text, v_permissions_data bytea, v_permissions_status integer, v_audit_data bytea, v_audit_status integer, v_tab_user_id text, v_site_id text, v_project_id text, v_workbook_id text, v_view_id text, v_tab_content_url text, v_description bytea, v_report_defn text, v_workbook_defn text, v_run_type integer, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_properties text, v_meta_data text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testcase SET tp_id = v_tp_id, tp_name = v_tp_name, conn_id = v_conn_id, user_name = v_user_name, tp_mes = v_tp_mes, page_path = v_page_path, page_name = v_page_name, access = v_access, start_time = v_start_time, end_time = v_end_time, parameters = v_parameters, benchmark_data = v_benchmark_data, model_type = v_model_type, sla_time = v_sla_time, format = v_format, prompt_bm_data = v_prompt_bm_data, final_status = v_final_status, clientstate_xml = v_clientstate_xml, prompt_bm_status = v_prompt_bm_status, selectors_data = v_selectors_data, benchmark_type = v_benchmark_type, sap_report_cuid = v_sap_report_cuid, permissions_data = v_permissions_data, permissions_status = v_permissions_status, audit_data = v_audit_data, audit_status = v_audit_status, tab_user_id = v_tab_user_id, site_id = v_site_id, project_id = v_project_id, workbook_id = v_workbook_id, view_id = v_view_id, tab_content_url = v_tab_content_url, description = v_description, report_defn = v_report_defn, workbook_defn = v_workbook_defn, run_type = v_run_type, markups_data = v_markups_data, filters_data = v_filters_data, params_data = v_params_data, properties = v_properties, meta_data = v_meta_data WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_TESTPLAN
CREATE OR REPLACE FUNCTION update_testplan(v_tp_name text, v_bi_conn_id integer, v_bi_conn_name text, v_bi_user_name text, v_tp_type_id integer, v_repository_name text, v_settings text, v_tp_id integer, v_owner_id text, v_bi_conn_two_id integer, v_bi_conn_two_name text, v_selected_folders bytea, v_alm_conn_id integer, v_alm_testplan_path text, v_alm_run_info bytea, v_db_conn_id integer, v_compare_type integer, v_adv_settings bytea, v_bi_site text, v_bi_site_two text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testplan SET tp_name = v_tp_name, bi_conn_id = v_bi_conn_id, bi_conn_name = v_bi_conn_name, bi_user_name = v_bi_user_name, tp_type_id = v_tp_type_id, repository_name = v_repository_name, settings = v_settings, owner_id = v_owner_id, bi_conn_two_id = v_bi_conn_two_id, bi_conn_two_name = v_bi_conn_two_name, selected_folders = v_selected_folders, alm_conn_id = v_alm_conn_id, alm_testplan_path = v_alm_testplan_path, alm_run_info = v_alm_run_info, db_conn_id = v_db_conn_id, compare_type = v_compare_type, adv_settings = v_adv_settings, bi_site = v_bi_site, bi_site_two = v_bi_site_two WHERE tp_id = v_tp_id;
END;
$$;
-- DDL for Function UPDATE_TESTPLAN_RUN_STATUS
CREATE OR REPLACE FUNCTION update_testplan_run_status(v_runid integer, v_status_code text, v_status_count integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testplan_run SET tp_status_code = v_status_code, tp_status_count = COALESCE(v_status_count, tp_status_count) WHERE tp_run_id = v_runid;
END;
$$;
-- DDL for Function UPDATE_TESTPLAN_RUN
CREATE OR REPLACE FUNCTION update_testplan_run(v_runid integer, v_tp_id integer, v_tp_name text, v_bi_conn_id integer, v_bi_user text, v_tp_type integer, v_settings text, v_total_tc integer, v_success_tc integer, v_failed_tc integer, v_error_tc integer, v_timeout_tc integer, v_status integer, v_run_user text, v_is_server_run text, v_alm_status text, v_alm_message text, v_alm_run_id text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testplan_run SET tp_id = v_tp_id, tp_name = v_tp_name, bi_conn_id = v_bi_conn_id, bi_user = v_bi_user, tp_type = v_tp_type, settings = v_settings, total_tc = v_total_tc, success_tc = v_success_tc, failed_tc = v_failed_tc, error_tc = v_error_tc, timeout_tc = v_timeout_tc, status = v_status, run_user = v_run_user, is_server_run = v_is_server_run, alm_status = v_alm_status, alm_message = v_alm_message, alm_run_id = v_alm_run_id WHERE tp_run_id = v_runid;
END;
$$;
-- DDL for Function UPDATE_TESTSUITE
CREATE OR REPLACE FUNCTION update_testsuite(v_ts_id integer, v_name text, v_bi_conn_id integer, v_description text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testsuite SET ts_name = v_name, bi_conn_id = v_bi_conn_id, ts_description = v_description, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE ts_id = v_ts_id;
END;
$$;
-- DDL for Function UPDATE_TESTSUITE_OBJECTS
CREATE OR REPLACE FUNCTION update_testsuite_objects(v_ts_id integer, v_obj_id integer, v_obj_ref text, v_name text, v_active_flag boolean, v_obj_type text, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testsuite_object SET ts_id = v_ts_id, obj_ref = v_obj_ref, name = v_name, active_flag = v_active_flag, obj_type = v_obj_type, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE obj_id = v_obj_id;
END;
$$;
-- DDL for Function UPDATE_TESTSUITE_RUN
CREATE OR REPLACE FUNCTION update_testsuite_run(v_ts_id integer, v_ts_run_id integer, v_bi_conn_id integer, v_workbooks integer, v_new_views integer, v_datasources integer, v_new_columns integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_testsuite_run SET ts_id = v_ts_id, bi_conn_id = v_bi_conn_id, workbooks = v_workbooks, new_views = v_new_views, datasources = v_datasources, new_columns = v_new_columns, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE ts_run_id = v_ts_run_id;
END;
$$;
-- DDL for Function UPDATE_TRIALSTATUS_DATA
DROP FUNCTION IF EXISTS update_trialstatus_data(integer, integer, integer);
CREATE OR REPLACE FUNCTION update_trialstatus_data(v_id integer, v_haslickey integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_trail SET haslickey = v_haslickey WHERE id = v_id;
END;
$$;
-- DDL for Function UPDATE_TS_METADATA_OBJECTS
CREATE OR REPLACE FUNCTION update_ts_metadata_objects(v_metadata_obj_id integer, v_ts_id integer, v_ts_run_id integer, v_ts_obj_id integer, v_obj_name text, v_obj_path text, v_obj_ref text, v_obj_type text, v_rule_type text, v_rule_bi_tool text, v_bi_conn_id integer, v_revision text, v_content text, v_view_count integer, v_datasource_count integer, v_column_count integer, v_created_date timestamp, v_updated_date timestamp, v_created_by text, v_updated_by text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_ts_metadata_object SET ts_id = v_ts_id, ts_run_id = v_ts_run_id, ts_obj_id = v_ts_obj_id, obj_name = v_obj_name, obj_path = v_obj_path, obj_ref = v_obj_ref, obj_type = v_obj_type, rule_type = v_rule_type, rule_bi_tool = v_rule_bi_tool, bi_conn_id = v_bi_conn_id, revision = v_revision, content = v_content, view_count = v_view_count, datasource_count = v_datasource_count, column_count = v_column_count, created_date = v_created_date, updated_date = v_updated_date, created_by = v_created_by, updated_by = v_updated_by WHERE metadata_obj_id = v_metadata_obj_id;
END;
$$;
-- DDL for Function UPDATE_TS_TESTS_RUN
CREATE OR REPLACE FUNCTION update_ts_tests_run(v_ts_id integer, v_ts_run_id integer, v_ts_obj_id integer, v_tp_run_id integer, v_status integer, v_message text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_ts_tests_run SET tp_run_id = v_tp_run_id, status = v_status, message = v_message WHERE ts_id = v_ts_id AND ts_run_id = v_ts_run_id AND ts_obj_id = v_ts_obj_id;
  IF NOT FOUND THEN
    INSERT INTO t_ts_tests_run (ts_id, ts_run_id, ts_obj_id, tp_run_id, status, message) VALUES (v_ts_id, v_ts_run_id, v_ts_obj_id, v_tp_run_id, v_status, v_message);
  END IF;
END;
$$;
-- DDL for Function UPDATE_UPGRADE_TC
DROP FUNCTION IF EXISTS update_upgrade_tc(integer, integer, text, integer, text, text, text, integer, integer, text, text, text, bytea, text, bytea, text, text, text, text, text, text, text, text, bytea, bytea, bytea, bytea, bytea, bytea, integer, text, integer);
CREATE OR REPLACE FUNCTION update_upgrade_tc(v_tc_id integer, v_testplan_id integer, v_testplan_name text, v_conn_one_id integer, v_conn_one_user text, v_report_path text, v_page_name text, v_report_status integer, v_conn_two_id integer, v_conn_two_user text, v_message text, v_dashboard text, v_report_parameter bytea, v_format text, v_run_settings bytea, v_model_type text, v_sap_report_cuid text, v_tab_user_id text, v_site_id text, v_project_id text, v_workbook_id text, v_view_id text, v_tab_content_url text, v_clientstate_xml bytea, v_selectors_data bytea, v_description bytea, v_markups_data bytea, v_filters_data bytea, v_params_data bytea, v_parent_id integer, v_data_resultset text, v_refresh_reportdata integer, v_name text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_upgrade_testcase SET tp_id = v_testplan_id, tp_name = v_testplan_name, conn_one_id = v_conn_one_id, conn_one_user = v_conn_one_user, report_path = v_report_path, page_name = v_page_name, status = v_report_status, conn_two_id = v_conn_two_id, conn_two_user = v_conn_two_user, message = v_message, dashboard = v_dashboard, parameters = v_report_parameter, format = v_format, run_settings = v_run_settings, model_type = v_model_type, sap_report_cuid = v_sap_report_cuid, tab_user_id = v_tab_user_id, site_id = v_site_id, project_id = v_project_id, workbook_id = v_workbook_id, view_id = v_view_id, tab_content_url = v_tab_content_url, clientstate_xml = v_clientstate_xml, selectors_data = v_selectors_data, description = v_description, markups_data = v_markups_data, filters_data = v_filters_data, params_data = v_params_data, parent_id = v_parent_id, data_resultset = v_data_resultset, refresh_reportdata = v_refresh_reportdata, name = v_name WHERE tc_id = v_tc_id;
END;
$$;
-- DDL for Function UPDATE_UPGRADE_TC_RUN
DROP FUNCTION IF EXISTS update_upgrade_tc_run(integer, integer, integer, text, integer, text, integer, text, integer, text, integer, timestamp, timestamp, integer, integer, timestamp, timestamp, integer, bytea, integer, text, text, bytea, bytea, bytea, text, integer, integer, bytea, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, integer, integer, text, bytea, bytea, bytea, bytea, bytea, bytea, text, text, bytea, bytea, bytea, bytea, bytea, bytea, bytea, integer, bytea, text);
CREATE OR REPLACE FUNCTION update_upgrade_tc_run(v_tc_run_id integer, v_tc_id integer, v_tp_id integer, v_tp_name text, v_tp_run_id integer, v_report_path text, v_conn_one_id integer, v_conn_one_user text, v_conn_two_id integer, v_conn_two_user text, v_pre_status integer, v_pre_start_time timestamp, v_pre_end_time timestamp, v_pre_error text, v_post_status integer, v_post_start_time timestamp, v_post_end_time timestamp, v_post_error text, v_parameters bytea, v_compare_rows_count integer, v_dashboard text, v_page text, v_differences_data bytea, v_pre_data bytea, v_post_data bytea, v_format text, v_runstatus integer, v_differences integer, v_run_settings bytea, v_only_in_src_status integer, v_only_in_src_cnt integer, v_only_in_src_data text, v_only_in_tgt_status integer, v_only_in_tgt_cnt integer, v_only_in_tgt_data text, v_data_diff_status integer, v_data_diff_cnt integer, v_data_diff_data text, v_matched_data_status integer, v_matched_data_cnt integer, v_matched_data text, v_duplicate_source_status integer, v_duplicate_source_cnt integer, v_duplicate_source_data text, v_duplicate_target_status integer, v_duplicate_target_cnt integer, v_duplicate_target_data text, v_only_in_src_query bytea, v_only_in_target_query bytea, v_data_diff_query bytea, v_matched_data_query bytea, v_duplicate_source_query bytea, v_duplicate_target_query bytea, v_source_table_name text, v_target_table_name text, v_disposition bytea, v_pre_markups_data bytea, v_pre_filters_data bytea, v_pre_params_data bytea, v_post_markups_data bytea, v_post_filters_data bytea, v_post_params_data bytea, v_parent_runid integer, v_filters_diff_data bytea, v_message text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_upgrade_tc_run SET tc_id = v_tc_id, tp_id = v_tp_id, tp_name = v_tp_name, tp_run_id = v_tp_run_id, report_path = v_report_path, conn_one_id = v_conn_one_id, conn_one_user = v_conn_one_user, conn_two_id = v_conn_two_id, conn_two_user = v_conn_two_user, pre_status = v_pre_status, pre_start_time = v_pre_start_time, pre_end_time = v_pre_end_time, pre_error = v_pre_error, post_status = v_post_status, post_start_time = v_post_start_time, post_end_time = v_post_end_time, post_error = v_post_error, parameters = v_parameters, compare_rows_count = v_compare_rows_count, dashboard = v_dashboard, page = v_page, differences_data = v_differences_data, pre_data = v_pre_data, post_data = v_post_data, format = v_format, runstatus = v_runstatus, differences = v_differences, run_settings = v_run_settings, only_in_src_status = v_only_in_src_status, only_in_src_cnt = v_only_in_src_cnt, only_in_src_data = v_only_in_src_data, only_in_tgt_status = v_only_in_tgt_status, only_in_tgt_cnt = v_only_in_tgt_cnt, only_in_tgt_data = v_only_in_tgt_data, data_diff_status = v_data_diff_status, data_diff_cnt = v_data_diff_cnt, data_diff_data = v_data_diff_data, matched_data_status = v_matched_data_status, matched_data_cnt = v_matched_data_cnt, matched_data = v_matched_data, duplicate_source_status = v_duplicate_source_status, duplicate_source_cnt = v_duplicate_source_cnt, duplicate_source_data = v_duplicate_source_data, duplicate_target_status = v_duplicate_target_status, duplicate_target_cnt = v_duplicate_target_cnt, duplicate_target_data = v_duplicate_target_data, only_in_src_query = v_only_in_src_query, only_in_target_query = v_only_in_target_query, data_diff_query = v_data_diff_query, matched_data_query = v_matched_data_query, duplicate_source_query = v_duplicate_source_query, duplicate_target_query = v_duplicate_target_query, source_table_name = COALESCE(v_source_table_name, source_table_name), target_table_name = COALESCE(v_target_table_name, target_table_name), disposition = v_disposition, pre_markups_data = v_pre_markups_data, pre_filters_data = v_pre_filters_data, pre_params_data = v_pre_params_data, post_markups_data = v_post_markups_data, post_filters_data = v_post_filters_data, post_params_data = v_post_params_data, parent_runid = v_parent_runid, filters_diff_data = v_filters_diff_data, message = v_message WHERE tc_run_id = v_tc_run_id;
END;
$$;
-- DDL for Function UPDATE_USER_CREDENTIALS
CREATE OR REPLACE FUNCTION update_user_credentials(v_user_id integer, v_user_name text, v_password text, v_is_admin text, v_full_name text, v_mail_address text, v_is_ldap text, v_ldap_id integer, v_is_reporting_user text)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  UPDATE t_login_users SET user_name = v_user_name, password = v_password, is_admin = v_is_admin, full_name = v_full_name, mail_address = v_mail_address, is_ldap_user = v_is_ldap, ldap_con_id = v_ldap_id, is_reporting_user = v_is_reporting_user WHERE user_id = v_user_id;
END;
$$;
-- DDL for Function GET_LOGIN_USER
-- The cipher salts each encryption, so the user is found by name with the stored password, which
-- the caller decrypts and compares with the one typed.
DROP FUNCTION IF EXISTS get_login_user(text, text);
CREATE OR REPLACE FUNCTION get_login_user(v_user_name text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT u.user_id AS v_user_id, u.is_admin AS v_is_admin, u.full_name AS v_full_name, u.mail_address AS v_mail_address,
    u.is_ldap_user, u.ldap_con_id, u.server_id AS v_server_id, u.server_url AS v_server_url, u.micro_server_url AS v_micro_server_url, u.is_reporting_user,
    u.password AS v_password
  FROM t_login_users u
  WHERE upper(u.user_name) = upper(v_user_name) AND COALESCE(u.is_locked, 'N') <> 'Y';
  RETURN cur;
END;
$$;
-- DDL for Function VERIFY_CONNECTION_NAME
CREATE OR REPLACE FUNCTION verify_connection_name(v_conn_name text, INOUT conn_count integer)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT count(*) INTO conn_count FROM t_bi_connections c WHERE upper(c.name) = upper(v_conn_name);
END;
$$;
-- DDL for Function VERIFY_GROUP_NAME
CREATE OR REPLACE FUNCTION verify_group_name(group_name text, INOUT groupcount integer)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT count(*) INTO groupcount FROM t_groups g WHERE upper(g.group_name) = upper(verify_group_name.group_name);
END;
$$;
-- DDL for Function PROC_DUPLICATE_TEST_PLAN
CREATE OR REPLACE FUNCTION proc_duplicate_test_plan(v_tp_id integer, v_tp_type_id integer, v_user_id integer, OUT v_message text, OUT v_new_tp_id integer, OUT v_result text, OUT v_script text)
LANGUAGE plpgsql AS $$
DECLARE
  cols text;
BEGIN
  SELECT string_agg(quote_ident(c.column_name), ', ' ORDER BY c.ordinal_position) INTO cols
  FROM information_schema.columns c
  WHERE c.table_schema = current_schema() AND c.table_name = 't_testplan' AND c.column_name NOT IN ('tp_id', 'tp_name', 'owner_id');
  EXECUTE format('INSERT INTO t_testplan (tp_name, owner_id, %s) SELECT tp_name || ''_copy'', $1, %s FROM t_testplan WHERE tp_id = $2 AND tp_type_id = $3 RETURNING tp_id', cols, cols)
    INTO v_new_tp_id USING v_user_id, v_tp_id, v_tp_type_id;
  IF v_new_tp_id IS NULL THEN
    v_result := 'F';
    v_message := 'Test plan not found';
  ELSE
    v_result := 'T';
    v_message := '';
  END IF;
  v_script := '';
END;
$$;
-- DDL for Function PROC_DUPLICATE_TEST_CASES
CREATE OR REPLACE FUNCTION proc_duplicate_test_cases(v_source_tp_id integer, v_tp_type_id integer, v_target_tp_id integer, v_user_id text, OUT v_result text, OUT v_script text)
LANGUAGE plpgsql AS $$
DECLARE
  tbl text;
  plancol text;
  keycol text;
  cols text;
BEGIN
  FOREACH tbl IN ARRAY ARRAY['t_testcase', 't_dc_testcase', 't_phyquery_testcase', 't_functional_testcase', 't_security_testcase', 't_subjectarea_testcase', 't_upgrade_testcase', 't_powerbi_testcase'] LOOP
    SELECT min(c.column_name) INTO plancol FROM information_schema.columns c
    WHERE c.table_schema = current_schema() AND c.table_name = tbl AND c.column_name IN ('tp_id', 'testplan_id');
    CONTINUE WHEN plancol IS NULL;
    SELECT min(c.column_name) INTO keycol FROM information_schema.columns c
    WHERE c.table_schema = current_schema() AND c.table_name = tbl AND c.is_identity = 'YES';
    SELECT string_agg(quote_ident(c.column_name), ', ' ORDER BY c.ordinal_position) INTO cols FROM information_schema.columns c
    WHERE c.table_schema = current_schema() AND c.table_name = tbl AND c.column_name <> plancol AND c.column_name IS DISTINCT FROM keycol;
    EXECUTE format('INSERT INTO %I (%I, %s) SELECT $1, %s FROM %I WHERE %I = $2', tbl, plancol, cols, cols, tbl, plancol)
      USING v_target_tp_id, v_source_tp_id;
  END LOOP;
  v_result := 'T';
  v_script := '';
END;
$$;
-- DDL for Function RESET_WORKSCHEMA
CREATE OR REPLACE FUNCTION reset_workschema()
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM t_powerbi_run_data_store;
END;
$$;
-- DDL for Function DELETE_TEMP_TABLES
CREATE OR REPLACE FUNCTION delete_temp_tables()
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
  RETURN;
END;
$$;
-- DDL for Function PROC_EXECUTE_DC_QUERIES
CREATE OR REPLACE FUNCTION proc_execute_dc_queries(v_tc_id integer, v_tc_run_id integer, v_rowscount integer)
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
  RETURN;
END;
$$;
-- DDL for Function PROC_ADD_PRIMARYKEY
CREATE OR REPLACE FUNCTION proc_add_primarykey(p_tablename text, p_column_name text)
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('ALTER TABLE %I ADD PRIMARY KEY (%I)', lower(p_tablename), lower(p_column_name));
END;
$$;
-- DDL for Table T_LABEL
CREATE TABLE IF NOT EXISTS t_label (
  label_id integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
  label_name text,
  tp_id integer,
  type integer
);
-- DDL for Function PROC_INS_UPD_LABEL
CREATE OR REPLACE FUNCTION proc_ins_upd_label(INOUT p_label_id integer, p_label_name text, p_tp_id integer, p_type integer)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE t_label SET label_name = p_label_name, tp_id = p_tp_id, type = p_type WHERE label_id = p_label_id;
  IF NOT FOUND THEN
    INSERT INTO t_label (label_name, tp_id, type) VALUES (p_label_name, p_tp_id, p_type) RETURNING label_id INTO p_label_id;
  END IF;
END;
$$;
-- DDL for Function UPDATE_REGFILE_DATA
CREATE OR REPLACE FUNCTION update_regfile_data(v_data bytea)
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE t_regfile_data SET data = v_data;
END;
$$;
-- DDL for Function GET_FILTERED_TESTPLANS_ADDINFO
CREATE OR REPLACE FUNCTION get_filtered_testplans_addinfo(v_testplan_ids text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.tp_id, t.selected_folders, t.alm_run_info FROM t_testplan t
  WHERE t.tp_id::text = ANY (string_to_array(replace(v_testplan_ids, ' ', ''), ','));
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_CONNECTION_IDS
CREATE OR REPLACE FUNCTION get_bi_connection_ids(v_group_ids text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT DISTINCT c.id FROM t_bi_connections c
  JOIN t_mapping_connection_groups m ON upper(m.connection_name) = upper(c.name)
  WHERE m.group_id::text = ANY (string_to_array(replace(v_group_ids, ' ', ''), ','));
  RETURN cur;
END;
$$;
-- DDL for Function GET_TESTPLANS
CREATE OR REPLACE FUNCTION get_testplans(v_group_ids text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT t.tp_id, t.tp_name, t.bi_conn_id, t.bi_conn_name, t.bi_user_name, t.tp_type_id, t.repository_name, t.settings, t.owner_id,
    t.bi_conn_two_id, t.bi_conn_two_name, t.selected_folders, t.alm_conn_id, t.alm_testplan_path, t.alm_run_info, t.db_conn_id, t.compare_type,
    t.adv_settings, t.bi_site, t.bi_site_two
  FROM t_testplan t
  WHERE NOT EXISTS (SELECT 1 FROM t_testplan_group_mapping m WHERE m.testplan_id = t.tp_id)
     OR EXISTS (SELECT 1 FROM t_testplan_group_mapping m WHERE m.testplan_id = t.tp_id
                AND m.group_id::text = ANY (string_to_array(replace(v_group_ids, ' ', ''), ',')))
  ORDER BY t.tp_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_RECENT_TESTPLANS
CREATE OR REPLACE FUNCTION get_recent_testplans()
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT r.tp_id, max(r.tp_runtime) AS tp_runtime FROM t_testplan_run r
  JOIN t_testplan t ON t.tp_id = r.tp_id
  GROUP BY r.tp_id ORDER BY max(r.tp_runtime) DESC;
  RETURN cur;
END;
$$;
-- DDL for Function GET_LABELS
CREATE OR REPLACE FUNCTION get_labels()
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT l.label_id, l.label_name, l.tp_id, t.tp_name FROM t_label l
  LEFT JOIN t_testplan t ON t.tp_id = l.tp_id
  ORDER BY l.label_name, l.label_id;
  RETURN cur;
END;
$$;
-- DDL for Function GET_BI_CONNECTIONS
CREATE OR REPLACE FUNCTION get_bi_connections(v_ids text)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT c.* FROM t_bi_connections c
  WHERE c.id::text = ANY (string_to_array(replace(v_ids, ' ', ''), ','))
  ORDER BY c.name, c.id;
  RETURN cur;
END;
$$;
-- DDL for Function DELETE_BICONNECTIONS
CREATE OR REPLACE FUNCTION delete_biconnections(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_bi_catalog WHERE bi_conn_id = v_id;
  DELETE FROM t_bi_connections WHERE id = v_id;
END;
$$;
-- DDL for Function DELETE_DB_CONNECTIONS
CREATE OR REPLACE FUNCTION delete_db_connections(v_id integer)
RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  DELETE FROM t_db_connection WHERE id = v_id;
END;
$$;
-- DDL for Table T_NOTIFICATION
CREATE TABLE IF NOT EXISTS t_notification (
  id integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
  testplan_id integer,
  name text,
  email_address text,
  notify_level text,
  inactive_flag text,
  comments text,
  email_subscription text
);
-- DDL for Function PROC_INS_UPD_NOTIFICATION
CREATE OR REPLACE FUNCTION proc_ins_upd_notification(v_mode text, INOUT v_id integer, v_testplan_id integer, v_name text, v_email_address text, v_notify_level text, v_inactive_flag text, v_comments text, v_email_subscription text)
LANGUAGE plpgsql AS $$
#variable_conflict use_column
BEGIN
  IF upper(v_mode) = 'INSERT' THEN
    INSERT INTO t_notification (testplan_id, name, email_address, notify_level, inactive_flag, comments, email_subscription)
    VALUES (v_testplan_id, v_name, v_email_address, v_notify_level, v_inactive_flag, v_comments, coalesce(nullif(v_email_subscription, ''), 'Y')) RETURNING id INTO v_id;
  ELSIF upper(v_mode) = 'UPDATE' THEN
    UPDATE t_notification SET name = v_name, email_address = v_email_address, notify_level = v_notify_level, inactive_flag = v_inactive_flag,
      comments = v_comments, email_subscription = coalesce(nullif(v_email_subscription, ''), 'Y') WHERE id = v_id;
  ELSIF upper(v_mode) = 'DELETE' THEN
    DELETE FROM t_notification WHERE testplan_id = v_testplan_id
      AND NOT (id::text = ANY (string_to_array(replace(coalesce(v_email_address, ''), ' ', ''), ',')));
  END IF;
END;
$$;
-- DDL for Function GET_NOTIFICATIONS
CREATE OR REPLACE FUNCTION get_notifications(v_testplan_id integer)
RETURNS refcursor
LANGUAGE plpgsql AS $$
DECLARE
  cur refcursor;
BEGIN
  OPEN cur FOR SELECT n.id, n.testplan_id, n.name, n.email_address, n.notify_level, n.inactive_flag, n.comments, n.email_subscription
  FROM t_notification n WHERE n.testplan_id = v_testplan_id ORDER BY n.id;
  RETURN cur;
END;
$$;
-- DDL end
