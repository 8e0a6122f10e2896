/*
 * Sets up comparison-result storage in the database a work schema points to, and records audit
 * events through a stored procedure. Execute_Workschema_Scripts runs four DDL steps in a fixed
 * order: a results table, an upsert routine that stores comparison query texts as binary, a
 * routine that runs those stored queries and writes counts and XML back into the same row, and a
 * routine that hands back a cursor over stored rows. The table dialect follows DBType_Connection;
 * the three routines follow DBType. Each step opens its own connection from the Databases entry
 * keyed by Display_name, and a failing script is logged through ApplicationDispatcher while later
 * steps still run. Insert_Audit_Information calls INSERT_AUDIT only for some combinations of run
 * status and event type.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Selvivik.Data
{
    public static partial class DBManager
    {
        /// <summary>
        /// The table step runs before the three routine steps because every routine reads or writes
        /// t_powerbi_run_data_store. Errors thrown while a script runs are caught and logged, so
        /// the method returns normally after a failed step. The Open calls in the second, third and
        /// fourth steps sit outside their try blocks, so a connection failure in those steps
        /// reaches the caller and stops the later steps.
        /// </summary>
        public static void Execute_Workschema_Scripts(WorkschemaModel workschema, DBModel DBConnection)
        {

            ConfigurationHelper.SetCultureSettings();
            // AddDatabase(workschema) is called before the Databases lookup below, which is keyed
            // by workschema.Display_name.
            AddDatabase(workschema);
            AddDatabase(workschema);

            // The ConnectionStringBuilder on this entry drives every later step: DB.GetFactory
            // picks the provider factory from it, and its ConnectionString is copied onto each new
            // connection.
            Database database = Databases[workschema.Display_name];
            string workschemaType = string.Empty;
            DbProviderFactory provider = DB.GetFactory(database.ConnectionStringBuilder);
            DbConnection myConnection = provider.CreateConnection();
            myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;


            // If DBType_Connection is neither Oracle nor PostgreSql, no case assigns this, and the
            // table step sends an empty command text.
            string textCmd = "";

            // The table dialect is chosen from DBType_Connection, while the routine scripts
            // further down are chosen from the separate DBType value. Both must name the same
            // dialect for the table and the routines to match.
            switch (workschema.DBType_Connection)
            {

                case SupportedDBType_Connection.Oracle:
                    // Upper-cases SchemaName, or Display_name when SchemaName is null or empty.
                    // For example, SchemaName "" with Display_name "sales" gives "SALES".
                    string schemaName = !string.IsNullOrEmpty(workschema.SchemaName) ? workschema.SchemaName.ToUpper() : workschema.Display_name.ToUpper();
                    string sql_cmd = "SELECT * FROM ALL_TABLES WHERE (TABLE_NAME='t_powerbi_run_data_store') AND OWNER ='" + workschema.Display_name.ToUpper() + "'";
                    // There are four key columns (tc_id, tc_run_id, ID, run_id). Six BLOB columns
                    // receive the query texts from the upsert routine. Six CLOB data columns and
                    // six NUMBER count columns are filled by the execution routine. model_type,
                    // parent_id and parent_run_id are not written by any routine in this method.
                    textCmd = @"CREATE TABLE ""t_powerbi_run_data_store""(""tc_id"" NUMBER,""tc_run_id"" NUMBER,""ID"" VARCHAR2(100) ,""run_id"" VARCHAR2(100),""matched_data"" CLOB,""diff_data"" CLOB,""only_src_data"" CLOB, ""only_in_src_cnt"" NUMBER,""only_in_tgt_cnt"" NUMBER,""data_diff_cnt"" NUMBER,
                          ""matched_data_cnt"" NUMBER,""duplicate_source_cnt"" NUMBER,""duplicate_target_cnt"" NUMBER,""only_tgt_data"" CLOB,""dup_src_data"" CLOB,""dup_tgt_data"" CLOB,""model_type"" VARCHAR2(100) ,
                           ""parent_id"" VARCHAR2(100),""parent_run_id"" VARCHAR2(100) ,""only_a_query"" BLOB, ""only_b_query"" BLOB, ""matched_query"" BLOB,""diff_query"" BLOB,  ""dup_a_query"" BLOB,""dup_b_query"" BLOB);";

                    break;

                case SupportedDBType_Connection.PostgreSql:
                    string schemaName1 = !string.IsNullOrEmpty(workschema.SchemaName) ? workschema.SchemaName.ToUpper() : workschema.Display_name.ToUpper();
                    string sql_cmd1 = "SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_NAME='T_POWERBI_RUN_DATA_STORE') AND UPPER(TABLE_SCHEMA) ='" + schemaName1 + "'";
                    // This is the PostgreSQL form of the same table. bytea holds the stored query
                    // texts and text holds the XML results. The unquoted table name folds to
                    // lowercase, which matches the unquoted references in the PostgreSQL
                    // functions.
                    textCmd = @"CREATE TABLE t_powerbi_run_data_store(""tc_id"" int,
                         ""tc_run_id"" int,""id"" text ,""run_id"" text,""matched_data"" text,""diff_data"" text,""only_src_data"" text, ""only_in_src_cnt"" integer,""only_in_tgt_cnt"" integer,""data_diff_cnt"" integer,
                          ""matched_data_cnt"" integer,""duplicate_source_cnt"" integer,""duplicate_target_cnt"" integer,""only_tgt_data"" text,""dup_src_data"" text,""dup_tgt_data"" text,""model_type"" text ,
                           ""parent_id"" text,""parent_run_id"" text ,""only_a_query"" bytea, ""only_b_query"" bytea, ""matched_query"" bytea,""diff_query"" bytea,  ""dup_a_query"" bytea,""dup_b_query"" bytea);";
                    break;

            }

            // The outer try also covers creating the factory and connection and opening it, so a
            // failure there is logged through the dispatcher and does not stop the routine steps
            // below.
            try
            {
                provider = DB.GetFactory(database.ConnectionStringBuilder);
                myConnection = provider.CreateConnection();
                myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;

                DbCommand myCommand = provider.CreateCommand();
                myCommand.Connection = myConnection;
                // Trim strips the leading and trailing whitespace and line breaks that the
                // verbatim literal carries around the DDL.
                myCommand.CommandText = textCmd.Trim();
                myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;


                // A newly created DbConnection starts in the Closed state, so this branch opens it
                // every time.
                if (myConnection.State == System.Data.ConnectionState.Closed)
                {
                    myConnection.Open();
                }

                try
                {
                    // If the table already exists, the CREATE TABLE fails and the error lands in
                    // the catch below, so rerunning this method still reaches the routine steps.
                    int result = DB.ExecuteProcedure(myCommand);
                    if (result == 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Logs the message twice: first as is, then prefixed, trimmed and upper-cased.
                    // For example, " name is already used " is also logged as "Error : NAME IS
                    // ALREADY USED". The write is marshalled through ApplicationDispatcher rather
                    // than done inline.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, ex.Message);
                        string message = "Error : " + ex.Message.Trim().ToUpper();
                        Logger4Net.Write(LogLevel.Error, message);
                    }));
                }

                try
                {
                    myConnection.Open();
                    int result = DB.ExecuteNonQuery(database, textCmd);
                    myConnection.Close();
                }
                catch
                {

                }

            }
            catch (Exception ex)
            {
                // Catches failures from the factory, connection setup or Open in this step and
                // logs only the message.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Logger4Net.Write(LogLevel.Error, ex.Message);
                }));
            }
            string Create_Proc_Script = string.Empty;
            // Holds the routine script for whichever dialect DBType selects. The same variable is
            // reassigned for the third and fourth steps, so each step sends only the script
            // assigned just before it. It stays empty when DBType matches no case.
            string oracle_sql_plus_script = string.Empty;
            // The second step creates the upsert routine that saves the six comparison query texts
            // for one (tc_id, tc_run_id, id, run_id) key.
            switch (workschema.DBType)
            {

                case SupportedDBType.Oracle:
                    // The procedure counts rows matching all four keys. When one or more exist, it
                    // overwrites only the six query BLOBs; otherwise it inserts a row holding the
                    // keys and the queries. For example, the first call with (1, 7, 'A', 'R1')
                    // inserts a row, and a second call with the same keys replaces its queries
                    // while leaving counts and data untouched. CREATE OR REPLACE lets the script
                    // rerun without a drop.
                    oracle_sql_plus_script = @"create or replace PROCEDURE ""UPDATE_POWERBI_DATA_RUN""(V_TC_ID NUMBER,V_TC_RUN_ID NUMBER,V_ID VARCHAR2,V_RUN_ID VARCHAR2,V_ONLY_A_QUERY IN Blob,V_ONLY_B_QUERY IN Blob,V_MATCHED_QUERY IN Blob,
           V_DIFF_QUERY IN Blob,V_DUP_A_QUERY IN Blob,V_DUP_B_QUERY IN Blob)
                                   AS
                        var_COUNT  integer;
                        BEGIN
   select Count(*) into var_COUNT from t_powerbi_run_data_store where tc_run_id=v_tc_run_id and tc_id=v_tc_id and id=v_id and run_id=v_run_id;
        IF(var_COUNT>0)
           THEN   
 update t_powerbi_run_data_store set only_a_Query=v_only_a_query,only_b_query=v_only_b_query,matched_query=v_matched_query,diff_query=v_diff_query,dup_a_query=v_dup_a_query,
           dup_b_query=v_dup_b_query
           where tc_id=v_tc_id and tc_run_id=v_tc_run_id and id=v_id and run_id=v_run_id;
ELSE
insert into t_powerbi_run_data_store(tc_id,tc_run_id, id,run_id,only_a_Query,only_b_query,matched_query,diff_query,dup_a_query,dup_b_query)
           values (v_tc_id,v_tc_run_id, v_id,v_run_id, v_only_a_query,v_only_b_query,v_matched_query,v_diff_query,v_dup_a_query,v_dup_b_query);
 END IF;
END UPDATE_POWERBI_DATA_RUN;";
                    break;
                case SupportedDBType.PostgreSql:
                    // This PostgreSQL function, returning void, applies the same
                    // count-then-update-or-insert rule over the same four key columns. The body is
                    // dollar-quoted with $BODY$, so the single quotes in the script need no
                    // escaping.
                    oracle_sql_plus_script = @"  CREATE OR REPLACE FUNCTION update_powerbi_data_run(v_tc_id int,v_tc_run_id int,v_id text,v_run_id text,v_only_a_query bytea,v_only_b_query bytea,v_matched_query bytea,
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
           $BODY$;";
                    break;

            }


            bool havingError = false;
            if (!havingError)
            {

                // Each step builds its own factory, connection and command from the same
                // ConnectionStringBuilder instead of reusing the earlier connection. The
                // connection is closed only after the script runs without throwing.
                provider = DB.GetFactory(database.ConnectionStringBuilder);
                myConnection = provider.CreateConnection();
                myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;

                DbCommand myCommand = provider.CreateCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = oracle_sql_plus_script.Trim();

                if (myConnection.State == System.Data.ConnectionState.Closed)
                {
                    myConnection.Open();
                }

                try
                {

                    int result = DB.ExecuteProcedure(myCommand);
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    // A failed routine script is logged with its message only, and the method
                    // moves on to the next step.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, ex.Message);
                    }));


                }

            }


            string Create_Proc_Script1 = string.Empty;
            string oracle_sql_plus_script1 = string.Empty;
            // The third step creates the routine that runs the six stored queries for one key and
            // writes their row counts and XML results back into that row. The routine must be
            // called after the upsert routine has stored the queries.
            switch (workschema.DBType)
            {

                case SupportedDBType.Oracle:
                    // The procedure loads the six query BLOBs as CLOBs through CLOBFROMBLOB. For
                    // each query it takes SELECT COUNT(*) over it and opens a DBMS_XMLGEN context
                    // capped at V_ROWSCOUNT rows, with NULLs written as empty tags. The duplicate
                    // queries run only when non-blank. The difference query runs only when both
                    // duplicate counts are 0; otherwise DATA_DIFF_CNT and DIFF_DATA are left as
                    // they were. DECODE writes EMPTY_CLOB() for contexts never opened. For
                    // example, V_ROWSCOUNT 100 with a matched query of 250 rows gives
                    // MATCHED_DATA_CNT 250 but at most 100 rows of XML.
                    oracle_sql_plus_script =
                        @"CREATE OR REPLACE PROCEDURE  'PROC_EXECUTE_POWERBI_QUERIES_POWERBI' ( V_TC_ID INTEGER, V_TC_RUN_ID INTEGER,V_ID VARCHAR,V_RUN_ID VARCHAR, V_ROWSCOUNT INT)
                                            AS
                                            BEGIN
                                            DECLARE
                                            OnlySourceQuery CLOB;
                                            OnlyTargetQuery CLOB;
                                            DifferenceQuery CLOB;
                                            MatchedQuery CLOB;
                                            DuplicateSourceQuery CLOB;
                                            DuplicateTargetQuery CLOB;
                                            OnlySourceData DBMS_XMLGEN.ctxHandle null;
                                            OnlyTargetData DBMS_XMLGEN.ctxHandle null;
                                            DifferenceData DBMS_XMLGEN.ctxHandle null;
                                            MatchedData DBMS_XMLGEN.ctxHandle null;
                                            DuplicateSourceData DBMS_XMLGEN.ctxHandle null;
                                            DuplicateTargetData DBMS_XMLGEN.ctxHandle null;
                                            OnlySourceCount NUMBER default 0;
                                            OnlyTargetCount NUMBER default 0;
                                            DifferenceCount NUMBER default 0;
                                            MatchedCount NUMBER default 0;
                                            DuplicateSourceCount NUMBER default 0;
                                            DuplicateTargetCount NUMBER default 0;
                                            BEGIN
                                            Select CLOBFROMBLOB(ONLY_A_QUERY),
                                            CLOBFROMBLOB(ONLY_B_QUERY),
                                            CLOBFROMBLOB(DIFF_QUERY),
                                            CLOBFROMBLOB(MATCHED_QUERY),
                                            CLOBFROMBLOB(DUP_A_QUERY),
                                            CLOBFROMBLOB(DUP_B_QUERY)
                                            into OnlySourceQuery,OnlyTargetQuery,DifferenceQuery,MatchedQuery,DuplicateSourceQuery,DuplicateTargetQuery FROM T_POWERBI_RUN_DATA_STORE
                                            WHERE TC_ID=V_TC_ID AND TC_RUN_ID=V_TC_RUN_ID AND ID=V_ID AND RUN_ID=V_RUN_ID;
                                            Execute immediate 'SELECT COUNT(*) from ('||OnlySourceQuery||')' into OnlySourceCount;
                                            OnlySourceData:= DBMS_XMLGEN.NEWCONTEXT(OnlySourceQuery);
                                            dbms_xmlgen.setMaxRows(OnlySourceData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(OnlySourceData, dbms_xmlgen.empty_tag);
                                            Execute immediate 'SELECT COUNT(*) from ('||OnlyTargetQuery||')' into OnlyTargetCount;
                                            OnlyTargetData:= DBMS_XMLGEN.NEWCONTEXT(OnlyTargetQuery);
                                            dbms_xmlgen.setMaxRows(OnlyTargetData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(OnlyTargetData, dbms_xmlgen.empty_tag);
                                            if(length(Trim(DuplicateSourceQuery))!=0)
                                            Then
                                            Execute immediate 'SELECT COUNT(*) from ('||DuplicateSourceQuery||')' into DuplicateSourceCount;
                                            DuplicateSourceData:= DBMS_XMLGEN.NEWCONTEXT(DuplicateSourceQuery);
                                            dbms_xmlgen.setMaxRows(DuplicateSourceData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(DuplicateSourceData, dbms_xmlgen.empty_tag);
                                            End if;
                                            if(length(Trim(DuplicateTargetQuery))!=0)
                                            Then
                                            Execute immediate 'SELECT COUNT(*) from ('||DuplicateTargetQuery||')' into DuplicateTargetCount;
                                            DuplicateTargetData:= DBMS_XMLGEN.NEWCONTEXT(DuplicateTargetQuery);
                                            dbms_xmlgen.setMaxRows(DuplicateTargetData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(DuplicateTargetData, dbms_xmlgen.empty_tag);
                                            End if;
                                            Execute immediate 'SELECT COUNT(*) from ('||MatchedQuery||')' into MatchedCount;
                                            MatchedData:= DBMS_XMLGEN.NEWCONTEXT(MatchedQuery);
                                            dbms_xmlgen.setMaxRows(MatchedData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(MatchedData, dbms_xmlgen.empty_tag);
                                            IF(DuplicateSourceCount = 0 and DuplicateTargetCount = 0)
                                            THEN
                                            if(length(Trim(DifferenceQuery))!=0)
                                            Then
                                            Execute immediate 'SELECT COUNT(*) from ('||DifferenceQuery||')' into DifferenceCount;
                                            DifferenceData:= DBMS_XMLGEN.NEWCONTEXT(DifferenceQuery);
                                            dbms_xmlgen.setMaxRows(DifferenceData,V_RowsCount);
                                            dbms_xmlgen.setnullhandling(DifferenceData, dbms_xmlgen.empty_tag);
                                            End if;
                                            UPDATE T_POWERBI_RUN_DATA_STORE SET ONLY_IN_SRC_CNT=OnlySourceCount,
                                            ONLY_SRC_DATA= DECODE(OnlySourceData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(OnlySourceData)),
                                            ONLY_IN_TGT_CNT=onlytargetcount,
                                            ONLY_TGT_DATA=DECODE(OnlyTargetData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(OnlyTargetData)),
                                            DATA_DIFF_CNT=DifferenceCount,
                                            DIFF_DATA=DECODE(DifferenceData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(DifferenceData)),
                                            MATCHED_DATA=DECODE(MatchedData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(MatchedData)),
                                            MATCHED_DATA_CNT=MatchedCount,
                                            DUPLICATE_SOURCE_CNT=DuplicateSourceCount,
                                            DUPLICATE_TARGET_CNT=DuplicateTargetCount,
                                            DUP_SRC_DATA=DECODE(DuplicateSourceData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(DuplicateSourceData)),
                                            DUP_TGT_DATA=DECODE(DuplicateTargetData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(DuplicateTargetData))
                                            where TC_RUN_ID=V_TC_RUN_ID and TC_ID=V_TC_ID and ID=V_ID and RUN_ID=V_RUN_ID;
                                            else
                                            UPDATE T_POWERBI_RUN_DATA_STORE SET 
                                            ONLY_IN_SRC_CNT=OnlySourceCount,
                                            ONLY_SRC_DATA= DECODE(OnlySourceData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(OnlySourceData)),
                                            ONLY_IN_TGT_CNT=onlytargetcount,
                                            ONLY_TGT_DATA=DECODE(OnlyTargetData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(OnlyTargetData)),
                                            MATCHED_DATA=DECODE(MatchedData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(MatchedData)),
                                            MATCHED_DATA_CNT=MatchedCount,
                                            DUPLICATE_TARGET_CNT=DuplicateTargetCount,
                                            DUPLICATE_SOURCE_CNT=DuplicateSourceCount,
                                            DUP_SRC_DATA=DECODE(DuplicateSourceData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(DuplicateSourceData)),
                                            DUP_TGT_DATA=DECODE(DuplicateTargetData,null,EMPTY_CLOB(),DBMS_XMLGEN.GETXML(DuplicateTargetData))
                                            where TC_RUN_ID=V_TC_RUN_ID and TC_ID=V_TC_ID and ID=V_ID and RUN_ID=V_RUN_ID;
                                            END IF;
                                            END;
                                            END PROC_EXECUTE_POWERBI_QUERIES_POWERBI;";
                    break;
                case SupportedDBType.PostgreSql:
                    // The function decodes each bytea query to text with ENCODE(..., 'escape') and
                    // counts its rows through dynamic EXECUTE over an aliased subquery. It fills
                    // the data columns with query_to_xml(query, true, false, ''), which includes
                    // NULL columns as nil elements and wraps all rows in one table element. The
                    // XML is built from the full result, so a 250-row query yields 250 rows of
                    // XML. As in the Oracle version, the difference count and data are written
                    // only when both duplicate counts are 0.
                    oracle_sql_plus_script = @"create or replace function  proc_execute_powerbi_queries_powerbi ( v_tc_id int, v_tc_run_id int,v_id text,v_run_id text, v_rowscount int)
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
                                        $body$;";
                    break;
            }
            havingError = false;

            if (!havingError)
            {

                // Same per-step pattern as the routine step above: fresh factory and connection,
                // trimmed script, open, execute, and close on success.
                provider = DB.GetFactory(database.ConnectionStringBuilder);
                myConnection = provider.CreateConnection();
                myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;

                DbCommand myCommand = provider.CreateCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = oracle_sql_plus_script.Trim();

                if (myConnection.State == System.Data.ConnectionState.Closed)
                {
                    myConnection.Open();
                }

                try
                {
                    int result = DB.ExecuteProcedure(myCommand);
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, ex.Message);
                    }));


                }
            }
            // The fourth step creates the read routine. Its Oracle version returns all columns of
            // every stored row matching run_id and id. Rows with different tc_id or tc_run_id
            // values therefore come back together.
            switch (workschema.DBType)
            {

                case SupportedDBType.Oracle:
                    // The cursor is returned through the OUT parameter CR, so a caller binds a ref
                    // cursor output parameter rather than reading a return value.
                    oracle_sql_plus_script =
                        @"CREATE OR REPLACE PROCEDURE GET_POWERBI_DATA_ITEMS_RUN_VISUAL(V_RUN_ID VARCHAR,V_ID VARCHAR,CR OUT sys_refcursor)
AS
BEGIN
                                           OPEN CR FOR  select * from t_powerbi_run_data_store where run_id=v_run_id and id=v_id;
                                           END GET_POWERBI_DATA_ITEMS_RUN_VISUAL;";
                    break;
                case SupportedDBType.PostgreSql:
                    // The function returns an unnamed refcursor. PostgreSQL closes such a cursor
                    // when the transaction ends, so the caller must fetch from it within the same
                    // transaction that called the function.
                    oracle_sql_plus_script = @" CREATE OR REPLACE FUNCTION get_powerbi_data_items_run_visual(v_run_id text,v_id text)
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
                                           $BODY$;";
                    break;
            }
            havingError = false;

            if (!havingError)
            {

                provider = DB.GetFactory(database.ConnectionStringBuilder);
                myConnection = provider.CreateConnection();
                myConnection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;

                DbCommand myCommand = provider.CreateCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = oracle_sql_plus_script.Trim();

                if (myConnection.State == System.Data.ConnectionState.Closed)
                {
                    myConnection.Open();
                }

                try
                {
                    int result = DB.ExecuteProcedure(myCommand);
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Logger4Net.Write(LogLevel.Error, ex.Message);
                    }));


                }
            }
        }
        /// <summary>
        /// Writes one audit row through the INSERT_AUDIT procedure with the enum member name of
        /// EventType, the user id, tp_id (default 0) and runStatus. A non-null runStatus other than
        /// "None" always writes. A null runStatus writes unless the event name is "Update". For
        /// example, ("Passed", Update) writes, (null, Update) does nothing, and ("None", any event)
        /// does nothing.
        /// </summary>
        public static void Insert_Audit_Information(Repository repository, int User_id, EVENT_TYPE EventType,
            int tp_id = 0, String runStatus = null)
        {


            // Equals here is an ordinal, case-sensitive comparison, so only the exact string
            // "None" suppresses the write; "none" still goes through this branch.
            if (runStatus != null && !runStatus.Equals("None"))
            {
                // The repository is registered before the Databases lookup keyed by its
                // Display_name, as in the work schema method.
                AddDatabase(repository);
                Database database = Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_AUDIT"))
                {
                    // The parameter names must match the INSERT_AUDIT signature in the target
                    // database. EventType.ToString() sends the enum member name, not its number.
                    cmd.SetParameter("V_EVENT_TYPE", EventType.ToString());
                    cmd.SetParameter("V_USER_ID", User_id);
                    cmd.SetParameter("V_TP_ID", tp_id);
                    cmd.SetParameter("V_RUN_STATUS", runStatus);
                    // Exceptions from ExecuteNonQuery are not caught here and reach the caller.
                    // The using block still disposes the command on that path.
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }

            }
            else if (runStatus == null && EventType.ToString() != "Update")
            {
                AddDatabase(repository);
                Database database = Databases[repository.Display_name];
                // This branch is reached only with a null runStatus, so V_RUN_STATUS is set from
                // null below.
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_AUDIT"))
                {
                    cmd.SetParameter("V_EVENT_TYPE", EventType.ToString());
                    cmd.SetParameter("V_USER_ID", User_id);
                    cmd.SetParameter("V_TP_ID", tp_id);
                    cmd.SetParameter("V_RUN_STATUS", runStatus);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }


        }
    }
}
