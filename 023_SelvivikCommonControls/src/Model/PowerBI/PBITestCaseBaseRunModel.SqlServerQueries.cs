/*
 * Builds SQL text that compares a source table (alias A) with a target table (alias B) column by
 * column, for SQLite, SQL Server and Oracle. Each method walks the source and target mapping
 * collections in step by index and takes only columns flagged as mapped or join. It fills several
 * parallel StringBuilders: select lists, group-by lists, join predicates, per-column comparison
 * expressions and a row-level checksum or hash. These are then assembled into the query strings on
 * a returned Queries object. No state is shared between methods, and none of them runs SQL.
 */
using Selvivik.Entities;
using System;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.PowerBI
{
	public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
	{
		#region Database Queries
		/// <summary>
		/// Builds only the duplicate-detection pair of queries, using SQLite TRIM. Rows are grouped
		/// by the trimmed join columns, and a group is reported with its count when it occurs more
		/// than once. Without any join column both queries come back as empty strings.
		/// </summary>
		public static Queries GenerateSQLiteDuplicateQueries(PBITestCaseBaseRunModel dataCompareModel , MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
		{
			Queries dataCompareQueries = new Queries();



			// Lists 1 and 2 are aliased select lists for source and target. Lists 3 and 4 hold the
			// same trimmed expressions without aliases, for use in GROUP BY.
			StringBuilder columnList1 = new StringBuilder("");
			StringBuilder columnList2 = new StringBuilder("");
			StringBuilder columnList3 = new StringBuilder("");
			StringBuilder columnList4 = new StringBuilder("");

			// These hold only the join columns: aliased select lists for each side, plus their
			// unaliased group-by counterparts.
			StringBuilder columnList_11 = new StringBuilder("");
			StringBuilder columnList_22 = new StringBuilder("");

			StringBuilder columnList_groupby = new StringBuilder("");

			StringBuilder columnList_groupby_column_names = new StringBuilder("");

			string temp = "";
			string temp1 = "";
			string temp2 = "";
			string temp3 = "";
			// Source and target collections are read by the same index i, so the target collection
			// must line up with the source and be at least as long for every column that is taken.
			for (int i = 0; i < sourceMappingCollection.Count; i++)
			{
				MappingColumn pcol = sourceMappingCollection.ElementAt(i);
				if ((pcol.Is_Mapped || pcol.Is_Join))
				{
					// temp/temp2 and temp1/temp3 carry identical text; the second pair feeds only
					// the unaliased lists.
					temp = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
					temp1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
					temp2 = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
					temp3 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
					// The separator is keyed on the loop index, not on whether a column has
					// already been written.
					if (i != 0)
					{
						columnList1.Append(",");
						columnList2.Append(",");
						columnList3.Append(",");
						columnList4.Append(",");
					}

					columnList1.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList2.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList3.Append(temp2);
					columnList4.Append(temp3);
					// A join column also goes into the key lists. The first one is written bare
					// and each later one is prefixed with a comma.
					if (pcol.Is_Join)
					{
						if (string.IsNullOrEmpty(columnList_11.ToString()))
						{
							columnList_11.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append(temp);
						}
						else
						{
							columnList_11.Append("," + temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append("," + temp);
						}
						if (string.IsNullOrEmpty(columnList_22.ToString()))
						{
							columnList_22.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append(temp1);
						}
						else
						{
							columnList_22.Append("," + temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append("," + temp1);
						}
					}
				}
			}

			// Every join column passes the mapped-or-join filter, so in this branch columnList_11
			// and columnList_22 are non-empty and the GROUP BY uses the join keys.
			if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
			{
				dataCompareQueries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(columnList_11.ToString()) ? columnList1 : columnList_11) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
					+ " A GROUP BY " + (string.IsNullOrEmpty(columnList_groupby.ToString()) ? columnList3 : columnList_groupby) + " HAVING count(*)>1";
				dataCompareQueries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(columnList_22.ToString()) ? columnList2 : columnList_22) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
					+ " B GROUP BY " + (string.IsNullOrEmpty(columnList_groupby_column_names.ToString()) ? columnList4 : columnList_groupby_column_names) + " HAVING count(*)>1";
			}
			else
			{
				// With no join key, duplicates are not checked, and callers receive empty strings
				// rather than null.
				dataCompareQueries.DuplicateQuerySource = "";
				dataCompareQueries.DuplicateQueryTarget = "";
			}




			return dataCompareQueries;
		}
		/// <summary>
		/// Builds six SQL Server queries: rows only in A, rows only in B, differences, matches, and
		/// duplicates on each side. With join columns and duplicateExist false, rows are paired on
		/// the join keys and a CHECKSUM over the exact-match columns decides matched versus
		/// different. Per-column variance allowances are then applied through 'NA' markers.
		/// Otherwise the method falls back to EXCEPT/INTERSECT set comparison and leaves
		/// DifferenceQuery empty.
		/// </summary>
		public static Queries GenerateSqlServerQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
		{


			Queries dataCompareQueries = new Queries();



			// Lists 1 and 2 alias both sides with the target column names, so their results line
			// up for EXCEPT/INTERSECT. List 3 aliases the source side with source names, list 4
			// the target side. Lists 7 and 8 are unaliased, for GROUP BY.
			StringBuilder columnList1 = new StringBuilder("");
			StringBuilder columnList2 = new StringBuilder("");
			StringBuilder columnList3 = new StringBuilder("");
			StringBuilder columnList4 = new StringBuilder("");
			StringBuilder columnList7 = new StringBuilder("");
			StringBuilder columnList8 = new StringBuilder("");


			#region Single Column Query

			// columnList5 gathers the join-key equality predicates. columnList6 ANDs and
			// DifferenceStringBuilder2 ORs the "!= 'NA'" tests for variance columns, and these
			// become the outer filters of the matched and difference queries.
			StringBuilder columnList5 = new StringBuilder("");
			StringBuilder columnList6 = new StringBuilder("");

			StringBuilder MatchedStringBuilder = new StringBuilder("");
			StringBuilder DifferenceStringBuilder = new StringBuilder("");

			StringBuilder DifferenceStringBuilder2 = new StringBuilder("");
			#endregion

			StringBuilder columnList_11 = new StringBuilder("");
			StringBuilder columnList_22 = new StringBuilder("");

			StringBuilder columnList_groupby = new StringBuilder("");

			StringBuilder columnList_groupby_column_names = new StringBuilder("");



			string TempDifferenceStringBuilder1 = "";
			string TempDifferenceStringBuilder2 = "";

			// Temp1 and Temp2 grow into CHECKSUM(CAST(CHECKSUM(col) as BIGINT) + ...) for the A
			// and B sides. Only columns with zero variance contribute terms.
			StringBuilder Temp1 = new StringBuilder("");
			StringBuilder Temp2 = new StringBuilder("");

			string temp = "";
			string temp1 = "";
			string temp2 = "";
			string temp3 = "";
			for (int i = 0; i < sourceMappingCollection.Count; i++)
			{
				MappingColumn pcol = sourceMappingCollection.ElementAt(i);
				if ((pcol.Is_Mapped || pcol.Is_Join))
				{
					// Both ends of every value are trimmed, so padding differences never count as
					// mismatches.
					temp = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
					temp1 = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
					temp2 = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
					temp3 = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
					// The separator test uses the length of columnList1, so columns skipped by the
					// filter leave no stray leading comma in the select lists.
					if (columnList1.Length != 0)
					{
						columnList1.Append(",");
						columnList2.Append(",");
						columnList3.Append(",");
						columnList4.Append(",");
						columnList7.Append(",");
						columnList8.Append(",");
						DifferenceStringBuilder.Append(", ");
						MatchedStringBuilder.Append(", ");

						// " + " joins checksum terms and is written only when this column will add
						// a term below.
						if (pcol.Var_Percentage == 0)
						{
							Temp1.Append(" + ");
							Temp2.Append(" + ");
						}
					}
					else
					{
						// The outer CHECKSUM( is opened at the first column taken, whatever that
						// column's variance is. If that column has a variance, no inner term is
						// written for it, but the parenthesis still opens.
						Temp1.Append("CHECKSUM(");
						Temp2.Append("CHECKSUM(");
					}


					// The source expression is aliased with the target column name, so the A and B
					// select lists have identical column names.
					columnList1.Append(temp + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList2.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList3.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList4.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList7.Append(temp2);
					columnList8.Append(temp3);

					string TempDifferenceStringBuilder = string.Empty;
					string TempMatchedStringBuilder = string.Empty;

					if (pcol.Var_Percentage == 0)
					{
 						// Values are compared as VARCHAR(MAX) text. An equal pair shows the source
 						// value; a differing pair shows "Benchmark: <source>" and "Result:
 						// <target>" on two lines joined by CR LF. The alias is unquoted, which
 						// lets the outer 'NA' filters refer to it by bare name.
 						TempDifferenceStringBuilder = "CASE WHEN CONVERT(VARCHAR(MAX)," + temp + ") = CONVERT(VARCHAR(MAX)," + temp1 + ") THEN " + temp + " ELSE 'Benchmark: '  + " + temp + " + CHAR(13) + CHAR(10) + 'Result: '  + " + temp1 + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
						TempMatchedStringBuilder = temp + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
					}
					else
					{
						// Variance is measured relative to the source value. For example, source
						// 200 and target 190 give |200-190|/200*100 = 5.00, which matches when the
						// allowed variance is 5; beyond it the cell is 'NA'. When either value is zero
						// or null, no branch applies and the cell is NULL, which keeps the division away from zero.
						TempMatchedStringBuilder = " CASE WHEN (abs(" + temp + ")!=0  and abs(" + temp + ") is not null  and abs(" + temp1 + ")!=0 and abs(" + temp1 + ") is not null)   " +
							"then CASE WHEN abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)) <=" + pcol.Var_Percentage + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + temp + ") = CONVERT(VARCHAR(MAX)," + temp1 + ") THEN " + temp + " ELSE 'Benchmark: '  + " + temp + " + CHAR(13) + CHAR(10) + 'Result: '  + " + temp1 + "+  CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)))+ CHAR(13) + CHAR(10)  +'Allowed Variance:' + '" + pcol.Var_Percentage + "' END" + 
							"  else 'NA'  END END  as " + targetMappingCollection.ElementAt(i).Column_Name;
						// This is the same expression with the comparison flipped to '>', so a
						// variance column shows the details only when the drift exceeds the
						// allowance. Otherwise it is 'NA'.
						TempDifferenceStringBuilder = " CASE WHEN (abs(" + temp + ")!=0  and abs(" + temp + ") is not null  and abs(" + temp1 + ")!=0 and abs(" + temp1 + ") is not null)   " +
							"then CASE WHEN abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)) > " + pcol.Var_Percentage + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + temp + ") = CONVERT(VARCHAR(MAX)," + temp1 + ") THEN " + temp + " ELSE 'Benchmark: '  + " + temp + " + CHAR(13) + CHAR(10) + 'Result: '  + " + temp1 + "+  CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)))+  CHAR(13) + CHAR(10)  +'Allowed Variance:' + '" + pcol.Var_Percentage + "' END" + 
							"  else 'NA'  END END  as " + targetMappingCollection.ElementAt(i).Column_Name;
					}


					DifferenceStringBuilder.Append(TempDifferenceStringBuilder);
					MatchedStringBuilder.Append(TempMatchedStringBuilder);
					// Each exact-match column adds one BIGINT-cast checksum term, so the sums
					// compare the two rows across all such columns at once.
					if (pcol.Var_Percentage == 0)
					{
						Temp1.Append("CAST(CHECKSUM(" + temp + ") as BIGINT)");
						Temp2.Append("CAST(CHECKSUM(" + temp1 + ") as BIGINT)");
					}
					// Join columns build the key predicate only when no duplicates were reported.
					// When duplicateExist is true they are treated like ordinary columns, and a
					// join column with a variance then falls into the branch below.
					if (pcol.Is_Join && !duplicateExist)
					{
						if (!string.IsNullOrEmpty(columnList5.ToString()))
						{
							columnList5.Append(" and ");
						}
						// Both sides are ISNULL-ed to a blank before the text comparison, so a
						// NULL key on one side pairs with a NULL key on the other.
						columnList5.Append("CONVERT(VARCHAR(MAX),ISNULL(" + temp + ",' ')) = CONVERT(VARCHAR(MAX),ISNULL(" + temp1 + ",' '))");


						if (string.IsNullOrEmpty(columnList_11.ToString()))
						{
							columnList_11.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append(temp);
						}
						else
						{
							columnList_11.Append("," + temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append("," + temp);
						}
						if (string.IsNullOrEmpty(columnList_22.ToString()))
						{
							columnList_22.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append(temp1);
						}
						else
						{
							columnList_22.Append("," + temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append("," + temp1);
						}
					}
					else if (pcol.Var_Percentage != 0)
					{
						// Join columns never reach this branch while duplicateExist is false, so
						// only non-key variance columns get 'NA' filters.
						if (!string.IsNullOrEmpty(columnList6.ToString()))
						{
							columnList6.Append(" and ");
						}
						columnList6.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");

						if (!string.IsNullOrEmpty(DifferenceStringBuilder2.ToString()))
						{
							DifferenceStringBuilder2.Append(" or ");
						}
						DifferenceStringBuilder2.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
					}
				}
			}

			// This closes the outer CHECKSUM( opened at the first column taken. Both checksum expressions must be
			// closed before the = and != predicates are built from them.
			Temp1.Append(")");
			Temp2.Append(")");

			// These are the row-level predicates: checksum unequal (some exact-match column
			// differs) and checksum equal.
			TempDifferenceStringBuilder1 = Temp1.ToString() + "!= " + Temp2.ToString();
			TempDifferenceStringBuilder2 = Temp1.ToString() + "= " + Temp2.ToString();

			// Key-based comparison needs at least one join column and no reported duplicates;
			// otherwise the set-based branch below is used.
			if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
			{

				// A source row counts as "only in A" when no target row has equal trimmed join
				// keys. OnlyBQuery is the mirror image.
				dataCompareQueries.OnlyAQuery = "Select " + columnList1.ToString() + " from " + dataCompareModel.Source_Table_Name
					+ " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + columnList5.ToString() + ")";
				dataCompareQueries.OnlyBQuery = "Select " + columnList2 + " from " + dataCompareModel.Target_Table_Name + " B where not exists (Select 1 from "
					+ dataCompareModel.Source_Table_Name + " A where " + columnList5.ToString() + ")";
				// When variance columns exist, the matched query and the first part of the
				// difference query filter on the checksum being equal. This works because variance
				// columns are left out of the checksum. The outer SELECT then picks rows by the
				// 'NA' markers instead, and rows whose checksum differs are added to the difference.
				if (!string.IsNullOrEmpty(columnList6.ToString()))
				{
					// The inner queries pair rows by join keys and keep only pairs whose
					// exact-match columns agree, leaving the variance columns to be judged.
					dataCompareQueries.DifferenceQuery = "Select " + DifferenceStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + columnList5 + 
						" and " + TempDifferenceStringBuilder2;
					dataCompareQueries.MatchedQuery = " Select " + MatchedStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + columnList5 + " and " + TempDifferenceStringBuilder2;

					// Difference is the union of two sets. The first is equal-checksum pairs where
					// any variance column exceeds its allowance. The second is all
					// unequal-checksum pairs. For example, with allowance 5, source 200 and target
					// 180 (10.00) enters through the first set. Matched keeps equal-checksum pairs
					// where every variance column is within its allowance.
					dataCompareQueries.DifferenceQuery = " Select * from (" + dataCompareQueries.DifferenceQuery + " ) D where " + DifferenceStringBuilder2
						+ " union all Select " + DifferenceStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + columnList5 + " and " + TempDifferenceStringBuilder1;
					dataCompareQueries.MatchedQuery = " Select * from (" + dataCompareQueries.MatchedQuery + " ) M where " + columnList6;
				}
				else
				{
					// Without variance columns the checksum alone splits the key-matched pairs
					// into differences and matches.
					dataCompareQueries.DifferenceQuery = "Select " + DifferenceStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + columnList5 + " and " + TempDifferenceStringBuilder1;
					dataCompareQueries.MatchedQuery = " Select " + MatchedStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + columnList5 + " and " + TempDifferenceStringBuilder2;
				}

				// In this branch columnList_11 holds the join keys, so duplicates are counted per
				// key.
				dataCompareQueries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(columnList_11.ToString()) ? columnList3 : columnList_11) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
					+ " A GROUP BY " + (string.IsNullOrEmpty(columnList_groupby.ToString()) ? columnList7 : columnList_groupby) + " HAVING count(*)>1";
				dataCompareQueries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(columnList_22.ToString()) ? columnList4 : columnList_22) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
					+ " B GROUP BY " + (string.IsNullOrEmpty(columnList_groupby_column_names.ToString()) ? columnList8 : columnList_groupby_column_names) + " HAVING count(*)>1";
			}
			else
			{

				// EXCEPT and INTERSECT compare whole trimmed rows, and both return distinct rows,
				// so repeated rows are collapsed in these results.
				string minusOrExcept = "except";
				string intersectOperand = "intersect";
				dataCompareQueries.OnlyAQuery = "Select " + columnList1 + " from " + dataCompareModel.Source_Table_Name + " A " + minusOrExcept + " Select " + columnList2 + " from " + dataCompareModel.Target_Table_Name + " B";
				dataCompareQueries.OnlyBQuery = "Select " + columnList2 + " from " + dataCompareModel.Target_Table_Name + " B " + minusOrExcept + " Select " + columnList1 + " from " + dataCompareModel.Source_Table_Name + " A";
				// Without usable keys, rows cannot be paired to show per-column differences, so
				// DifferenceQuery is left empty.
				dataCompareQueries.DifferenceQuery = "";
				dataCompareQueries.MatchedQuery = "Select " + columnList1 + " from " + dataCompareModel.Source_Table_Name + " A " + intersectOperand + " Select " + columnList2 + " from " + dataCompareModel.Target_Table_Name + " B";

				// When duplicateExist is true the key lists were never filled, so duplicates are
				// grouped by every mapped column, and only rows repeated in full are reported.
				dataCompareQueries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(columnList_11.ToString()) ? columnList3 : columnList_11) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
					+ " A GROUP BY " + (string.IsNullOrEmpty(columnList_groupby.ToString()) ? columnList7 : columnList_groupby) + " HAVING count(*)>1";
				dataCompareQueries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(columnList_22.ToString()) ? columnList4 : columnList_22) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
					+ " B GROUP BY " + (string.IsNullOrEmpty(columnList_groupby_column_names.ToString()) ? columnList8 : columnList_groupby_column_names) + " HAVING count(*)>1";
			}




			return dataCompareQueries;
		}
		/// <summary>
		/// Builds Oracle DifferenceQuery and MatchedQuery only. Pairs of A and B rows are split by
		/// an ORA_HASH over all mapped columns. Per-column text uses DECODE for exact-match columns
		/// and variance CASE expressions for the others. The difference result is narrowed to the
		/// first target column's alias.
		/// </summary>
		public static Queries GenerateOracleQueries_Single_Column_Row(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
		{


			Queries dataCompareQueries = new Queries();



			StringBuilder columnList1 = new StringBuilder("");
			StringBuilder columnList2 = new StringBuilder("");
			StringBuilder columnList3 = new StringBuilder("");
			StringBuilder columnList4 = new StringBuilder("");
			StringBuilder columnList7 = new StringBuilder("");
			StringBuilder columnList8 = new StringBuilder("");


			#region Single Column Query

			StringBuilder columnList5 = new StringBuilder("");
			StringBuilder columnList6 = new StringBuilder("");

			StringBuilder MatchedStringBuilder = new StringBuilder("");
			StringBuilder DifferenceStringBuilder = new StringBuilder("");

			StringBuilder DifferenceStringBuilder2 = new StringBuilder("");
			#endregion

			StringBuilder columnList_11 = new StringBuilder("");
			StringBuilder columnList_22 = new StringBuilder("");

			StringBuilder columnList_groupby = new StringBuilder("");

			StringBuilder columnList_groupby_column_names = new StringBuilder("");



			string TempDifferenceStringBuilder1 = "";
			string TempDifferenceStringBuilder2 = "";

			StringBuilder Temp1 = new StringBuilder("");
			StringBuilder Temp2 = new StringBuilder("");

			string temp = "";
			string temp1 = "";
			string temp2 = "";
			string temp3 = "";
			for (int i = 0; i < sourceMappingCollection.Count; i++)
			{
				MappingColumn pcol = sourceMappingCollection.ElementAt(i);
				if ((pcol.Is_Mapped || pcol.Is_Join))
				{
					// Oracle TRIM strips both ends, matching the RTRIM(LTRIM()) used for SQL
					// Server.
					temp = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
					temp1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
					temp2 = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
					temp3 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
					if (columnList1.Length != 0)
					{
						columnList1.Append(",");
						columnList2.Append(",");
						columnList3.Append(",");
						columnList4.Append(",");
						columnList7.Append(",");
						columnList8.Append(",");
						DifferenceStringBuilder.Append(", ");
						MatchedStringBuilder.Append(", ");

						// The hash terms are joined with '||' inside an outer ORA_HASH(.
						// Unlike the SQL Server method, every mapped column's hash is appended
						// below, including variance columns, so the separator is added for each.
						Temp1.Append("||");
						Temp2.Append("||");
					}
					else
					{
						// The outer ORA_HASH( is opened at the first column taken and closed after
						// the loop, so it wraps the concatenation of every per-column hash.
						Temp1.Append("ORA_HASH(");
						Temp2.Append("ORA_HASH(");
					}


					columnList1.Append(temp + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList2.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList3.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList4.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					columnList7.Append(temp2);
					columnList8.Append(temp3);

					string TempDifferenceStringBuilder = string.Empty;
					string TempMatchedStringBuilder = string.Empty;

					if (pcol.Var_Percentage == 0)
					{
						// DECODE returns the source value when the two trimmed values are equal,
						// and DECODE treats two NULLs as equal. Otherwise it returns the
						// Benchmark/Result text separated by chr(10).
						TempDifferenceStringBuilder = "Decode(" + temp + "," + temp1 + "," + temp + ",'Benchmark: ' ||" + temp + "||chr(10)||'Result: ' ||" + temp1 + ") as " + targetMappingCollection.ElementAt(i).Column_Name;
						TempMatchedStringBuilder = temp + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
					}
					else
					{
						// Within the allowance this branch returns the full
						// Benchmark/Result/Variance text, not the bare value as in the SQL Server
						// version. For example, source 100 and target 97 give 3.00, shown when the
						// allowance is at least 3. Beyond the allowance it is 'NA', and a zero or
						// null value gives NULL.
						TempMatchedStringBuilder = " CASE WHEN (abs(" + temp + ")!=0  and abs(" + temp + ") is not null  and abs(" + temp1 + ")!=0 and abs(" + temp1 + ") is not null)  " +
							"then CASE WHEN abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)) <=" + pcol.Var_Percentage + " THEN 'Benchmark: ' ||" + temp + "||chr(10)||'Result: ' ||" + temp1 + "||chr(10)||'Variance:' || abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2))||chr(10)||'Allowed Variance:' || " + pcol.Var_Percentage + 
							"   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;

						// The mirror test with '>', so details appear only when the drift exceeds
						// the allowance and the cell is 'NA' otherwise.
						TempDifferenceStringBuilder = " CASE WHEN (abs(" + temp + ")!= 0  and abs(" + temp + ") is not null  and abs(" + temp1 + ")!=0 and abs(" + temp1 + ") is not null)  " +
							"then CASE WHEN abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)) >" + pcol.Var_Percentage + " THEN 'Benchmark: ' ||" + temp + "||chr(10)||'Result: ' ||" + temp1 + "||chr(10)||'Variance: ' ||abs(Round(((abs(" + temp + ")-abs(" + temp1 + "))/abs(" + temp + "))*100,2)) ||chr(10)||'Allowed Variance:' ||" + pcol.Var_Percentage + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
					}


					DifferenceStringBuilder.Append(TempDifferenceStringBuilder);
					MatchedStringBuilder.Append(TempMatchedStringBuilder);

					// Every mapped column adds its hash, variance columns included, so any change
					// in a variance column also makes the row hashes differ.
					Temp1.Append("ORA_HASH(" + temp + ")");
					Temp2.Append("ORA_HASH(" + temp1 + ")");

					if (pcol.Is_Join && !duplicateExist)
					{
						if (!string.IsNullOrEmpty(columnList5.ToString()))
						{
							columnList5.Append(" and ");
						}
						// NVL maps NULL to a blank on both sides, so NULL keys compare equal.
						columnList5.Append(" NVL(" + temp + ",' ') =  NVL(" + temp1 + ",' ')");


						if (string.IsNullOrEmpty(columnList_11.ToString()))
						{
							columnList_11.Append(temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append(temp);
						}
						else
						{
							columnList_11.Append("," + temp + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby.Append("," + temp);
						}
						if (string.IsNullOrEmpty(columnList_22.ToString()))
						{
							columnList_22.Append(temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append(temp1);
						}
						else
						{
							columnList_22.Append("," + temp1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							columnList_groupby_column_names.Append("," + temp1);
						}
					}
					else if (pcol.Var_Percentage != 0)
					{
						if (!string.IsNullOrEmpty(columnList6.ToString()))
						{
							columnList6.Append(" and ");
						}
						columnList6.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");

						if (!string.IsNullOrEmpty(DifferenceStringBuilder2.ToString()))
						{
							DifferenceStringBuilder2.Append(" or ");
						}
						DifferenceStringBuilder2.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
					}
				}
			}

			// Closes the outer ORA_HASH( opened at the first column taken.
			Temp1.Append(")");
			Temp2.Append(")");

			TempDifferenceStringBuilder1 = Temp1.ToString() + "!= " + Temp2.ToString();
			TempDifferenceStringBuilder2 = Temp1.ToString() + "= " + Temp2.ToString();

			// Pairs of A and B rows come from the comma join and are kept when their row hashes
			// differ. The outer query returns only the first target column's alias and drops rows
			// where that column is 'NA'. The index 0 read requires a non-empty target collection.
			dataCompareQueries.DifferenceQuery = "select " + targetMappingCollection.ElementAt(0).Column_Name + " from (Select " + DifferenceStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + TempDifferenceStringBuilder1 + " ) "
				+ " where " + targetMappingCollection.ElementAt(0).Column_Name + "!='NA'";
			// Pairs with equal row hashes count as matched. Because variance columns are hashed
			// too, these pairs are equal in every mapped column.
			dataCompareQueries.MatchedQuery = "Select " + MatchedStringBuilder + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + TempDifferenceStringBuilder2;




			// Only DifferenceQuery and MatchedQuery are assigned in this method.
			return dataCompareQueries;
		}

		#endregion


	}
}
