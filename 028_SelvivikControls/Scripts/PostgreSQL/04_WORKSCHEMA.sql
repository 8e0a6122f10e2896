-- The work-schema table and routines as the program itself creates them (Execute_Workschema_Scripts),
-- so that calls sent to the repository find them; the program's CREATE OR REPLACE keeps one routine per name.
-- DDL for Table T_POWERBI_RUN_DATA_STORE
CREATE TABLE IF NOT EXISTS t_powerbi_run_data_store("tc_id" int,
  "tc_run_id" int,"id" text ,"run_id" text,"matched_data" text,"diff_data" text,"only_src_data" text, "only_in_src_cnt" integer,"only_in_tgt_cnt" integer,"data_diff_cnt" integer,
  "matched_data_cnt" integer,"duplicate_source_cnt" integer,"duplicate_target_cnt" integer,"only_tgt_data" text,"dup_src_data" text,"dup_tgt_data" text,"model_type" text ,
  "parent_id" text,"parent_run_id" text ,"only_a_query" bytea, "only_b_query" bytea, "matched_query" bytea,"diff_query" bytea,  "dup_a_query" bytea,"dup_b_query" bytea);
-- DDL for Function UPDATE_POWERBI_DATA_RUN
CREATE OR REPLACE FUNCTION update_powerbi_data_run(v_tc_id int,v_tc_run_id int,v_id text,v_run_id text,v_only_a_query bytea,v_only_b_query bytea,v_matched_query bytea,
v_diff_query bytea,v_dup_a_query bytea,v_dup_b_query bytea)
RETURNS void
LANGUAGE 'plpgsql'
AS $BODY$
DECLARE
var_COUNT integer;
begin
select Count(*) into var_COUNT from t_powerbi_run_data_store where tc_run_id=v_tc_run_id and tc_id=v_tc_id and id=v_id and run_id=v_run_id;
IF(var_COUNT>0)
THEN
update t_powerbi_run_data_store set only_a_Query=v_only_a_query,only_b_query=v_only_b_query,matched_query=v_matched_query,diff_query=v_diff_query,dup_a_query=v_dup_a_query,
dup_b_query=v_dup_b_query
where tc_id=v_tc_id and tc_run_id=v_tc_run_id and id=v_id and run_id=v_run_id;
else   insert into t_powerbi_run_data_store(tc_id,tc_run_id, id,run_id,only_a_Query,only_b_query,matched_query,diff_query,dup_a_query,dup_b_query)
values (v_tc_id,v_tc_run_id, v_id,v_run_id, v_only_a_query,v_only_b_query,v_matched_query,v_diff_query,v_dup_a_query,v_dup_b_query);
END IF;
end;
$BODY$;
-- DDL for Function PROC_EXECUTE_POWERBI_QUERIES_POWERBI
create or replace function  proc_execute_powerbi_queries_powerbi ( v_tc_id int, v_tc_run_id int,v_id text,v_run_id text, v_rowscount int)
returns void  language plpgsql
as
$body$
declare
onlysourcequery text;
onlytargetquery text;
differencequery text;
matchedquery text;
duplicatesourcequery text;
duplicatetargetquery text;
onlysourcedata text;
onlytargetdata text;
differencedata text;
matcheddata text;
duplicatesourcedata text;
duplicatetargetdata text;
onlysourcecount numeric default 0;
onlytargetcount numeric default 0;
differencecount numeric default 0;
matchedcount numeric default 0;
duplicatesourcecount numeric default 0;
duplicatetargetcount numeric default 0;
begin
select ENCODE(only_a_query, 'escape') as src, ENCODE(only_b_query, 'escape') as trg,ENCODE(diff_query, 'escape') as diff,ENCODE(matched_query, 'escape') as matched, ENCODE(dup_a_query, 'escape') as dupsrc, ENCODE(dup_b_query, 'escape') as duptrg
into onlysourcequery,onlytargetquery,differencequery,matchedquery,duplicatesourcequery,duplicatetargetquery from t_powerbi_run_data_store
where tc_id=v_tc_id and tc_run_id=v_tc_run_id and id=v_id and run_id=v_run_id;
execute 'select count(*) from ('||onlysourcequery||') as recordCount ' into onlysourcecount;
--onlysourcedata:= dbms_xmlgen.newcontext(onlysourcequery);
--dbms_xmlgen.setmaxrows(onlysourcedata,v_rowscount);
--dbms_xmlgen.setnullhandling(onlysourcedata, dbms_xmlgen.empty_tag);
execute 'select count(*) from ('||onlytargetquery||') as recordCount ' into onlytargetcount;
--onlytargetdata:= dbms_xmlgen.newcontext(onlytargetquery);
--dbms_xmlgen.setmaxrows(onlytargetdata,v_rowscount);
--dbms_xmlgen.setnullhandling(onlytargetdata, dbms_xmlgen.empty_tag);
if(length(trim(duplicatesourcequery))!=0)
then
execute 'select count(*) from ('||duplicatesourcequery||') as recordCount ' into duplicatesourcecount;
--duplicatesourcedata:= dbms_xmlgen.newcontext(duplicatesourcequery);
--dbms_xmlgen.setmaxrows(duplicatesourcedata,v_rowscount);
--dbms_xmlgen.setnullhandling(duplicatesourcedata, dbms_xmlgen.empty_tag);
end if;
if(length(trim(duplicatetargetquery))!=0)
then
execute 'select count(*) from ('||duplicatetargetquery||') as recordCount ' into duplicatetargetcount;
--duplicatetargetdata:= dbms_xmlgen.newcontext(duplicatetargetquery);
--dbms_xmlgen.setmaxrows(duplicatetargetdata,v_rowscount);
--dbms_xmlgen.setnullhandling(duplicatetargetdata, dbms_xmlgen.empty_tag);
end if;
execute 'select count(*) from ('||matchedquery||') as recordCount ' into matchedcount;
--matcheddata:= dbms_xmlgen.newcontext(matchedquery);
--dbms_xmlgen.setmaxrows(matcheddata,v_rowscount);
--dbms_xmlgen.setnullhandling(matcheddata, dbms_xmlgen.empty_tag);
if(duplicatesourcecount = 0 and duplicatetargetcount = 0)
then
if(length(trim(differencequery))!=0)
then
execute 'select count(*) from ('||differencequery||') as recordCount ' into differencecount;
--differencedata:= dbms_xmlgen.newcontext(differencequery);
--dbms_xmlgen.setmaxrows(differencedata,v_rowscount);
--dbms_xmlgen.setnullhandling(differencedata, dbms_xmlgen.empty_tag);
end if;
update t_powerbi_run_data_store set only_in_src_cnt=onlysourcecount,
only_src_data= (select query_to_xml (onlysourcequery,true,false,'')),
only_tgt_data=(select query_to_xml (onlytargetquery,true,false,'')),data_diff_cnt=differencecount,diff_data=(select query_to_xml (differencequery,true,false,'')) ,
matched_data_cnt=matchedcount,
matched_data= (select query_to_xml (matchedquery,true,false,'')) ,duplicate_source_cnt=duplicatesourcecount,
dup_src_data= (select query_to_xml (duplicatesourcequery,true,false,'')) ,duplicate_target_cnt=duplicatetargetcount,
dup_tgt_data= (select query_to_xml (duplicatetargetquery,true,false,''))
where tc_run_id=v_tc_run_id and tc_id=v_tc_id and id=v_id and run_id=v_run_id;
else
update t_powerbi_run_data_store set only_in_src_cnt=onlysourcecount,
only_src_data= (select query_to_xml (onlysourcequery,true,false,'')) ,only_in_tgt_cnt=onlytargetcount,
only_tgt_data= (select query_to_xml (onlytargetquery,true,false,'')) ,matched_data_cnt=matchedcount,
matched_data= (select query_to_xml (matchedquery,true,false,'')) ,duplicate_source_cnt=duplicatesourcecount,
dup_src_data= (select query_to_xml (duplicatesourcequery,true,false,'')) ,duplicate_target_cnt=duplicatetargetcount,
dup_tgt_data= (select query_to_xml (duplicatetargetquery,true,false,''))
where tc_run_id=v_tc_run_id and tc_id=v_tc_id and id=v_id and run_id=v_run_id;
end if;
end;
$body$;
-- DDL for Function GET_POWERBI_DATA_ITEMS_RUN_VISUAL
CREATE OR REPLACE FUNCTION get_powerbi_data_items_run_visual(v_run_id text,v_id text)
RETURNS refcursor
LANGUAGE 'plpgsql'
AS $BODY$
begin
declare
prc refcursor;
begin
open prc for select * from t_powerbi_run_data_store where run_id=v_run_id and id=v_id;
return prc;
end;
end;
$BODY$;
-- DDL end
