/*
 * Reads and writes an XML rules file that describes a flat file's layout and the validation rules
 * attached to each of its columns. The root's first child is a File element holding file-level
 * attributes. Its Column children hold per-column settings, and each column's children are rule
 * elements found by element name (the rule type) and Id, optionally with a nested first child
 * holding where-clause conditions. OpenFile puts the file on disk, either from the RULES_SCHEMA
 * text of the DataSet's first row or as an empty FlatFile root, and GetRulesSchema and
 * ReadColumnsPreRules fall back to it when no usable path is given. Every XML-handling method
 * loads the document from the path on each call, and the writers save it back, so no document is
 * held between calls.
 */
namespace Selvivik.Entities
{
    using Selvivik.Common.Logging;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// All XML work goes through file paths passed to each method; the only instance state is the
    /// handle released in Dispose.
    /// </summary>
    public class RulesSchema : IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose; no other member reads it.
        /// </summary>
        private SafeHandle handle;

        public RulesSchema()
        {
            this.handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, true);
        }

        /// <summary>
        /// FileName must already hold a loadable XML document with a root element, such as the one
        /// OpenFile writes. If the root has no children, a new File element is built with the seven
        /// common attributes; otherwise the first child is updated in place. Type-specific
        /// attributes and Column children are then written, the document is saved over the same
        /// path, and that path is returned unchanged.
        /// </summary>
        public string CreateOrUpdateRulesSchema(CsvSchema schema, string FileName)
        {
            var doc = new XmlDocument();
            doc.Load(FileName);

            var root = doc.DocumentElement;
            XmlElement element;
            // Only the root's first child is treated as the File element, so an empty root such as
            // OpenFile's FlatFile shell takes the create branch.
            if (root.ChildNodes.Count == 0)
            {
                element = doc.CreateElement("File");

                XmlAttribute attribute = doc.CreateAttribute("Path");
                attribute.Value = schema.Path;
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("Type");
                attribute.Value = schema.Type;
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("HasHeader");
                attribute.Value = schema.HasHeader.ToString();
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("SkipLines");
                attribute.Value = schema.SkipLines.ToString();
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("SkipFooter");
                attribute.Value = schema.ContainsFooterString.ToString();
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("FooterString");
                // ToString is called directly on FooterString and NullString, so on this create
                // path both must be non-null; the update path passes them through as they are.
                attribute.Value = schema.FooterString.ToString();
                element.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("NullString");
                attribute.Value = schema.NullString.ToString();
                element.Attributes.Append(attribute);
            }
            else
            {
                element = root.ChildNodes[0] as XmlElement;
                // The existing element keeps any attributes not named here, because
                // UpdateOrAddAttribute only adds or overwrites.
                UpdateSchemaAttributes(element, doc, schema);
            }

            // Runs for both the new and the existing element, so the delimiter, qualifier,
            // end-of-line, encoding and column data are written after the common attributes in
            // either case.
            HandleFileType(schema, doc, element);

            // For a new element this attaches it under the root; for the existing first child the
            // DOM moves it to the end, which leaves a lone child where it was.
            root.AppendChild(element);

            doc.Save(FileName);

            return FileName;
        }


        /// <summary>
        /// Writes the same seven attributes as the create branch, but through the upsert helper, so
        /// attributes missing from an older file are added rather than causing a failure.
        /// </summary>
        private void UpdateSchemaAttributes(XmlElement element, XmlDocument doc, CsvSchema schema)
        {
            UpdateOrAddAttribute(element, doc, "Path", schema.Path);
            UpdateOrAddAttribute(element, doc, "Type", schema.Type);
            UpdateOrAddAttribute(element, doc, "HasHeader", schema.HasHeader.ToString());
            UpdateOrAddAttribute(element, doc, "SkipLines", schema.SkipLines.ToString());
            UpdateOrAddAttribute(element, doc, "SkipFooter", schema.ContainsFooterString.ToString());
            UpdateOrAddAttribute(element, doc, "FooterString", schema.FooterString);
            UpdateOrAddAttribute(element, doc, "NullString", schema.NullString);
        }

        /// <summary>
        /// Upsert by attribute name: a missing attribute is created and appended after the existing
        /// ones, and an existing one has only its value replaced, so its position in the attribute
        /// list is kept.
        /// </summary>
        private void UpdateOrAddAttribute(XmlElement element, XmlDocument doc, string attributeName, string attributeValue)
        {
            if (element.Attributes[attributeName] == null)
            {
                XmlAttribute attribute = doc.CreateAttribute(attributeName);
                attribute.Value = attributeValue;
                element.Attributes.Append(attribute);
            }
            else
            {
                element.Attributes[attributeName].Value = attributeValue;
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive value "DELIMITED" writes a Delimiter; every other Type is
        /// handled as fixed width. Attributes are never removed here, so a Delimiter written by an
        /// earlier delimited save stays on the element.
        /// </summary>
        private void HandleFileType(CsvSchema schema, XmlDocument doc, XmlElement element)
        {
            if (schema.Type == "DELIMITED")
            {
                UpdateOrAddAttribute(element, doc, "Delimiter", schema.DelimitedCharacter);
                UpdateOrAddAttribute(element, doc, "TextQualifier", schema.Quote);
                UpdateOrAddAttribute(element, doc, "EOL", schema.EOL);
                UpdateOrAddAttribute(element, doc, "Encoding", schema.Encoding);
                HandleDelimitedColumnsList(schema, doc, element);
            }
            else
            {
                UpdateOrAddAttribute(element, doc, "TextQualifier", schema.Quote);
                UpdateOrAddAttribute(element, doc, "EOL", schema.EOL);
                UpdateOrAddAttribute(element, doc, "Encoding", schema.Encoding);
                HandleFixedWidthColumnsList(schema, doc, element);
            }
        }

        /// <summary>
        /// Columns are matched to existing child nodes by position, not by name. The XmlNodeList
        /// indexer returns null past the end, which selects the create branch. For example, with 2
        /// existing children and 4 columns, indexes 0 and 1 are updated, and at i=2 and i=3 new
        /// elements are appended, which land at exactly those indexes.
        /// </summary>
        private void HandleDelimitedColumnsList(CsvSchema schema, XmlDocument doc, XmlElement element)
        {
            if (schema.ColumnsList != null)
            {
                for (int i = 0; i < schema.ColumnsList.Count; i++)
                {
                    if (element.ChildNodes[i] == null)
                    {
                        XmlElement colElement = doc.CreateElement("Column");
                        CreateColumnAttributes(colElement, schema.ColumnsList[i], doc, false);
                        element.AppendChild(colElement);
                    }
                    else
                    {
                        UpdateColumnAttributes(element.ChildNodes[i], schema.ColumnsList[i], doc, false);
                    }
                }
            }

            // Surplus children are removed from the last index down to the column count, so
            // removals never shift an index still to be visited. With 5 children and 3 columns,
            // index 4 is removed, then index 3. A null ColumnsList leaves the existing children
            // untouched.
            if (schema.ColumnsList != null && element.ChildNodes.Count > schema.ColumnsList.Count)
            {
                for (int i = element.ChildNodes.Count - 1; i >= schema.ColumnsList.Count; i--)
                {
                    element.RemoveChild(element.ChildNodes[i]);
                }
            }
        }

        /// <summary>
        /// Same positional match-and-trim as the delimited version, but passes true so each column
        /// also stores StartAt and Column_Length.
        /// </summary>
        private void HandleFixedWidthColumnsList(CsvSchema schema, XmlDocument doc, XmlElement element)
        {
            if (schema.ColumnsList != null)
            {
                for (int i = 0; i < schema.ColumnsList.Count; i++)
                {
                    if (element.ChildNodes[i] == null)
                    {
                        XmlElement colElement = doc.CreateElement("Column");
                        CreateColumnAttributes(colElement, schema.ColumnsList[i], doc, true);
                        element.AppendChild(colElement);
                    }
                    else
                    {
                        UpdateColumnAttributes(element.ChildNodes[i], schema.ColumnsList[i], doc, true);
                    }
                }
            }

            if (schema.ColumnsList != null && element.ChildNodes.Count > schema.ColumnsList.Count)
            {
                for (int i = element.ChildNodes.Count - 1; i >= schema.ColumnsList.Count; i--)
                {
                    element.RemoveChild(element.ChildNodes[i]);
                }
            }
        }

        /// <summary>
        /// Used on a freshly created element, so every call here adds a new attribute; the
        /// attribute list matches UpdateColumnAttributes so both paths produce the same shape.
        /// </summary>
        private void CreateColumnAttributes(XmlElement colElement, ColDesc column, XmlDocument doc, bool isFixedWidth)
        {
            UpdateOrAddAttribute(colElement, doc, "Name", column.ColumnName);
            UpdateOrAddAttribute(colElement, doc, "TableColumnName", column.TableColumnName);
            UpdateOrAddAttribute(colElement, doc, "Datatype", column.Datatype);
            UpdateOrAddAttribute(colElement, doc, "Length", column.Length.ToString());
            UpdateOrAddAttribute(colElement, doc, "Format", column.Format);
            UpdateOrAddAttribute(colElement, doc, "ColumnSelected", column.ColumnSelected);
            // Both patterns are stored in one attribute separated by four pipes, which ReadRegExp
            // splits apart. For example, "^[0-9]+$" and an empty second pattern are stored as
            // "^[0-9]+$||||".
            UpdateOrAddAttribute(colElement, doc, "RegExp", $"{column.RegExpMatching}||||{column.RegExpNotMatching}");
            if (isFixedWidth)
            {
                UpdateOrAddAttribute(colElement, doc, "StartAt", column.StartAt.ToString());
                UpdateOrAddAttribute(colElement, doc, "Column_Length", column.Column_Length.ToString());
            }
            // Only the pair's Value is stored; GetRulesSchema rebuilds the pair with the same text
            // as key and value.
            UpdateOrAddAttribute(colElement, doc, "ErrorWarning", column.SelErrorWarning.Value);
            UpdateOrAddAttribute(colElement, doc, "IsKeyColumn", column.IsKeyColumn);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the child at this position is not an element,
        /// for example a comment node.
        /// </summary>
        private void UpdateColumnAttributes(XmlNode node, ColDesc column, XmlDocument doc, bool isFixedWidth)
        {
            UpdateOrAddAttribute((XmlElement)node, doc, "Name", column.ColumnName);
            UpdateOrAddAttribute((XmlElement)node, doc, "TableColumnName", column.TableColumnName);
            UpdateOrAddAttribute((XmlElement)node, doc, "Datatype", column.Datatype);
            UpdateOrAddAttribute((XmlElement)node, doc, "Length", column.Length.ToString());
            UpdateOrAddAttribute((XmlElement)node, doc, "Format", column.Format);
            UpdateOrAddAttribute((XmlElement)node, doc, "ColumnSelected", column.ColumnSelected);
            UpdateOrAddAttribute((XmlElement)node, doc, "RegExp", $"{column.RegExpMatching}||||{column.RegExpNotMatching}");
            if (isFixedWidth)
            {
                UpdateOrAddAttribute((XmlElement)node, doc, "StartAt", column.StartAt.ToString());
                UpdateOrAddAttribute((XmlElement)node, doc, "Column_Length", column.Column_Length.ToString());
            }
            UpdateOrAddAttribute((XmlElement)node, doc, "ErrorWarning", column.SelErrorWarning.Value);
            UpdateOrAddAttribute((XmlElement)node, doc, "IsKeyColumn", column.IsKeyColumn);
        }


        /// <summary>
        /// Needs at least one table with at least one row in dsComp, because it reads row 0 of
        /// table 0. A given FileName is deleted and rewritten; an empty one is replaced by a new
        /// GUID-named .xml file under a Csv folder inside the roaming application-data folder
        /// created below. The returned path may therefore differ from the argument, and callers
        /// must use it.
        /// </summary>
        public string OpenFile(int ComponentId, string FileName, DataSet dsComp)
        {
            // A DBNull column value turns into an empty string through ToString, which selects the
            // empty-root branch below.
            var query = dsComp.Tables[0].Rows[0]["RULES_SCHEMA"].ToString();
            var destDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ETL Validator");
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            if (FileName != "")
            {
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
            else
            {
                FileName = Path.Combine(destDir, "Csv");
                if (!Directory.Exists(FileName))
                {
                    Directory.CreateDirectory(FileName);
                }
                FileName = Path.Combine(FileName, Guid.NewGuid().ToString() + ".xml");
            }

            if (query != "")
            {
                // FileMode.Create creates or truncates the file, and the stored text is written as
                // it is with StreamWriter's default UTF-8 encoding. Flushing the writer before
                // closing the stream is what gets the buffered text into the file.
                FileStream fStream = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
                var file = new StreamWriter(fStream);
                file.Write(query);
                file.Flush();
                fStream.Flush();
                fStream.Close();
            }
            else
            {
                // Writes the XML declaration and an opening FlatFile element. Close completes any
                // element left open, so the file ends up with an empty FlatFile root, which the
                // readers treat as having no schema yet.
                XmlTextWriter writer = new XmlTextWriter(FileName, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                writer.WriteStartElement("FlatFile");
                writer.Close();
            }

            return FileName;
        }

        /// <summary>
        /// A non-empty path that does not exist is passed on to OpenFile, which writes to that same
        /// path; an empty path gets a generated one. A root with no child returns a default
        /// CsvSchema. Path, Type and HasHeader must exist on the File element, while SkipLines,
        /// SkipFooter, FooterString and NullString are read only when present.
        /// </summary>
        public CsvSchema GetRulesSchema(string FileName, int ComponentId, DataSet dsComp)
        {
            if (FileName == "" || !File.Exists(FileName))
            {
                FileName = OpenFile(ComponentId, FileName, dsComp);
            }

            var fileSchema = new CsvSchema();
            var doc = new XmlDocument();
            doc.Load(FileName);

            var root = doc.DocumentElement;
            // Because XmlDocument does not keep insignificant whitespace by default, the
            // indentation in the file does not show up as a first child here.
            var element = root.FirstChild;
            if (element == null)
            {
                return fileSchema;
            }

            fileSchema.Path = element.Attributes["Path"].Value.ToString();
            fileSchema.Type = element.Attributes["Type"].Value.ToString();
            // bool.Parse accepts "True" and "False" in any case, which matches what bool.ToString
            // writes in CreateOrUpdateRulesSchema.
            fileSchema.HasHeader = bool.Parse(element.Attributes["HasHeader"].Value.ToString());

            // A missing or blank SkipLines leaves the property at its CsvSchema default instead of
            // failing in int.Parse.
            if (element.Attributes["SkipLines"] != null && element.Attributes["SkipLines"].Value.ToString().Trim() != "")
            {
                fileSchema.SkipLines = int.Parse(element.Attributes["SkipLines"].Value.ToString());
            }

            if (element.Attributes["SkipFooter"] != null)
            {
                fileSchema.ContainsFooterString = bool.Parse(element.Attributes["SkipFooter"].Value.ToString());

            }

            if (element.Attributes["FooterString"] != null)
            {
                fileSchema.FooterString = element.Attributes["FooterString"].Value.ToString();
            }

            if (element.Attributes["NullString"] != null)
            {
                fileSchema.NullString = element.Attributes["NullString"].Value.ToString();

            }

            // For delimited files, Delimiter, EOL and Encoding are required, and TextQualifier is
            // optional. Every child of the File element is read as a column.
            if (fileSchema.Type == "DELIMITED")
            {
                fileSchema.DelimitedCharacter = element.Attributes["Delimiter"].Value.ToString();

                if (element.Attributes["TextQualifier"] != null)
                {
                    fileSchema.Quote = element.Attributes["TextQualifier"].Value.ToString();
                }

                fileSchema.EOL = element.Attributes["EOL"].Value.ToString();

                fileSchema.Encoding = element.Attributes["Encoding"].Value.ToString();


                fileSchema.ColumnsList = new List<ColDesc>();
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    var colDesc = new ColDesc();
                    colDesc.ColumnName = element.ChildNodes[i].Attributes["Name"].Value.ToString();
                    colDesc.TableColumnName = element.ChildNodes[i].Attributes["TableColumnName"].Value.ToString();
                    colDesc.Datatype = element.ChildNodes[i].Attributes["Datatype"].Value.ToString();
                    // Length is written with decimal.ToString and read with decimal.Parse, both
                    // using the current culture, so a file reads back correctly on a machine with
                    // the same culture.
                    colDesc.Length = decimal.Parse(element.ChildNodes[i].Attributes["Length"].Value.ToString());

                    // The Format attribute must exist; an empty value is replaced by "MM/dd/yyyy",
                    // so a blank format saved earlier reads back as that default.
                    if (element.ChildNodes[i].Attributes["Format"].Value.ToString() != "")
                    {
                        colDesc.Format = element.ChildNodes[i].Attributes["Format"].Value.ToString();
                    }
                    else
                    {
                        colDesc.Format = "MM/dd/yyyy";
                    }

                    colDesc.ColumnSelected = element.ChildNodes[i].Attributes["ColumnSelected"].Value.ToString();
                    var sel = element.ChildNodes[i].Attributes["ErrorWarning"].Value.ToString();
                    // The stored text becomes both key and value of the pair, matching the writer,
                    // which stores only Value.
                    colDesc.SelErrorWarning = new KeyValuePair<string, string>(sel, sel);
                    colDesc.IsKeyColumn = element.ChildNodes[i].Attributes["IsKeyColumn"].Value.ToString();
                    // If the column has no RegExp attribute, both pattern properties keep their
                    // default values.
                    ReadRegExp(element.ChildNodes[i], colDesc);

                    fileSchema.ColumnsList.Add(colDesc);
                }
            } // if csv
            else
            {
                // ColumnsWidth maps each column's StartAt to its Column_Length. For example,
                // columns at 0 with length 5 and at 5 with length 10 give {0:5, 5:10}. Two columns
                // with the same StartAt make Dictionary.Add throw ArgumentException.
                fileSchema.ColumnsWidth = new Dictionary<int, int>();

                fileSchema.ColumnsList = new List<ColDesc>();
                for (int i = 0; i < element.ChildNodes.Count; i++)
                {
                    var colDesc = new ColDesc();
                    colDesc.ColumnName = element.ChildNodes[i].Attributes["Name"].Value.ToString();
                    colDesc.TableColumnName = element.ChildNodes[i].Attributes["TableColumnName"].Value.ToString();
                    colDesc.Datatype = element.ChildNodes[i].Attributes["Datatype"].Value.ToString();
                    colDesc.Length = decimal.Parse(element.ChildNodes[i].Attributes["Length"].Value.ToString());

                    if (element.ChildNodes[i].Attributes["Format"].Value.ToString() != "")
                    {
                        colDesc.Format = element.ChildNodes[i].Attributes["Format"].Value.ToString();
                    }
                    else
                    {
                        colDesc.Format = "MM/dd/yyyy";
                    }

                    colDesc.ColumnSelected = element.ChildNodes[i].Attributes["ColumnSelected"].Value.ToString();
                    colDesc.SelErrorWarning = new KeyValuePair<string, string>(element.ChildNodes[i].Attributes["ErrorWarning"].Value.ToString(), element.ChildNodes[i].Attributes["ErrorWarning"].Value.ToString());
                    colDesc.IsKeyColumn = element.ChildNodes[i].Attributes["IsKeyColumn"].Value.ToString();
                    ReadRegExp(element.ChildNodes[i], colDesc);
                    colDesc.StartAt = int.Parse(element.ChildNodes[i].Attributes["StartAt"].Value.ToString());
                    colDesc.Column_Length = int.Parse(element.ChildNodes[i].Attributes["Column_Length"].Value.ToString());
                    fileSchema.ColumnsList.Add(colDesc);

                    fileSchema.ColumnsWidth.Add(int.Parse(element.ChildNodes[i].Attributes["StartAt"].Value.ToString()), int.Parse(element.ChildNodes[i].Attributes["Column_Length"].Value.ToString()));
                }
            }

            return fileSchema;
        }

        /// <summary>
        /// The split keeps empty entries, so "abc||||" gives "abc" and "" as the two patterns. A
        /// value with no separator sets the first pattern and an empty second one.
        /// </summary>
        private void ReadRegExp(XmlNode node, ColDesc colDesc)
        {
            if (node.Attributes["RegExp"] != null)
            {
                var parts = node.Attributes["RegExp"].Value.Split(new[] { "||||" }, StringSplitOptions.None);
                colDesc.RegExpMatching = parts[0];
                colDesc.RegExpNotMatching = parts.Length > 1 ? parts[1] : "";
            }
        }

        /// <summary>
        /// Finds the first Column child whose Name equals ColumnName exactly (case-sensitive) and
        /// edits one rule under it. The document is saved whether or not a matching column or rule
        /// was found. Every column child must have a Name attribute, or the lookup throws.
        /// </summary>
        public void EditRule(string FileName, string guid, string ColumnName, string ConditionColumnName, string ParentGuid, int CompId, string RuleType, string RuleCondition, string RuleValue, string Expression, string Format, string ExpressionResultType)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FileName);

            XmlElement root = doc.DocumentElement;

            XmlNode rule = root.FirstChild;
            XmlNodeList nl = rule.ChildNodes;
            for (int i = 0; i < nl.Count; i++)
            {
                if (nl[i].Attributes["Name"].Value == ColumnName)
                {
                    EditRuleMethod(nl[i], guid, ParentGuid, RuleType, RuleCondition, RuleValue, ConditionColumnName, Expression, Format, ExpressionResultType);
                    break;
                }
            }
            doc.Save(FileName);
        }

        /// <summary>
        /// With an empty ParentGuid, the rule is the child of Node whose element name equals
        /// RuleType and whose Id equals guid. Its Condition, Value, TargetColumn, RULEDESC,
        /// Expression, format and exptype attributes must all exist, because their values are
        /// assigned directly. With a ParentGuid, the matching child's first child becomes the
        /// search node, so exactly one level of nesting is followed.
        /// </summary>
        public void EditRuleMethod(XmlNode Node, string guid, string ParentGuid, string RuleType, string RuleCondition, string RuleValue, string ConditionColumnName, string Expression, string Format, string ExpressionResultType)
        {
            XmlNodeList cl = Node.ChildNodes;
            if (ParentGuid == "")
            {
                for (int i = 0; i < cl.Count; i++)
                {
                    // The element-name match is case-sensitive, while the RULEDESC branches below
                    // compare case-insensitively.
                    if (cl[i].Name == RuleType && cl[i].Attributes["Id"].Value.ToString() == guid)
                    {
                        cl[i].Attributes["Condition"].Value = RuleCondition;
                        cl[i].Attributes["Value"].Value = RuleValue;
                        cl[i].Attributes["TargetColumn"].Value = ConditionColumnName;
                        if (RuleType.ToLower() == PrecheckRules.ValueComparision.ToLower())
                        {
                            // For example, column AGE, condition > and value 18 give the
                            // description AGE > '18'; the length form below gives length(AGE) >
                            // 18.
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " '" + RuleValue + "'";
                        }
                        else if (RuleType.ToLower() == PrecheckRules.LengthComparision.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = "length(" + ConditionColumnName + ") " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.CompareTo.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.PlSqlExpression.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.Unique.ToLower())
                        {
                            // In the Unique description the rule's value text comes first,
                            // followed by " are unique".
                            cl[i].Attributes["RULEDESC"].Value = RuleValue + " are unique";
                        }
                        else if (RuleType.ToLower() == PrecheckRules.ValueComparisionInWhere.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " '" + RuleValue + "'";
                        }
                        else if (RuleType.ToLower() == PrecheckRules.LengthComparisionInWhere.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = "length(" + ConditionColumnName + ") " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.CompareToInWhere.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.PlSqlExpressionInWhere.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = ConditionColumnName + " " + RuleCondition + " " + RuleValue;
                        }
                        else if (RuleType.ToLower() == PrecheckRules.Unique.ToLower())
                        {
                            cl[i].Attributes["RULEDESC"].Value = RuleValue + " are unique";
                        }
                        else
                        {
                            // Any other rule type uses its own type name as the description.
                            cl[i].Attributes["RULEDESC"].Value = RuleType;
                        }

                        cl[i].Attributes["Expression"].Value = Expression;
                        cl[i].Attributes["format"].Value = Format;
                        cl[i].Attributes["exptype"].Value = ExpressionResultType;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < cl.Count; i++)
                {
                    // The parent is matched on Id alone, whatever its element name, so every
                    // sibling must carry an Id attribute.
                    if (cl[i].Attributes["Id"].Value.ToString() == ParentGuid)
                    {
                        var node1 = cl[i].ChildNodes[0];
                        EditRuleMethod(node1, guid, "", RuleType, RuleCondition, RuleValue, ConditionColumnName, Expression, Format, ExpressionResultType);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty Rule if the file has no File element or nothing matches. The column
        /// loop does not stop at a match, so with duplicate Name values the result from the last
        /// matching column is returned.
        /// </summary>
        public Rule OpenRule(string FileName, string guid, string ColumnName, string ParentGuid, int CompId, string RuleType)
        {
            Rule ruleData = new Rule();
            var doc = new XmlDocument();

            doc.Load(FileName);
            var root = doc.DocumentElement;
            var rule = root.FirstChild;
            if (rule == null)
            {
                return ruleData;
            }

            XmlNodeList nl = rule.ChildNodes;
            for (int i = 0; i < nl.Count; i++)
            {
                if (nl[i].Attributes["Name"].Value == ColumnName)
                {
                    ruleData = OpenRuleMethod(nl[i], guid, ParentGuid, RuleType);
                }
            }
            return ruleData;
        }

        /// <summary>
        /// Uses the same lookup as EditRuleMethod and returns a new, empty Rule when no rule
        /// matches. WhereCondion is always set to empty here, because where conditions are only
        /// assembled by ReadColumnsPreRules. In the parent branch the loop does not break, so the
        /// last parent with a matching Id wins.
        /// </summary>
        public Rule OpenRuleMethod(XmlNode Node, string guid, string ParentGuid, string RuleType)
        {
            Rule ruleData = new Rule();
            XmlNodeList nl = Node.ChildNodes;
            if (ParentGuid == "")
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    if (nl[i].Name == RuleType && nl[i].Attributes["Id"].Value.ToString() == guid)
                    {
                        ruleData.ConditionColumn = nl[i].Attributes["TargetColumn"].Value;
                        ruleData.Condion = nl[i].Attributes["Condition"].Value;
                        ruleData.Expression = nl[i].Attributes["Expression"].Value;
                        ruleData.RuleType = RuleType;
                        ruleData.Value = nl[i].Attributes["Value"].Value;
                        ruleData.Format = nl[i].Attributes["format"].Value;
                        ruleData.ExpressionOutPutType = nl[i].Attributes["exptype"].Value;
                        ruleData.WhereCondion = "";
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    if (nl[i].Attributes["Id"].Value.ToString() == ParentGuid)
                    {
                        var node1 = nl[i].ChildNodes[0];
                        ruleData = OpenRuleMethod(node1, guid, "", RuleType);
                    }
                }
            }
            return ruleData;
        }

        /// <summary>
        /// Only an empty FileName triggers OpenFile here; a non-empty path that does not exist
        /// makes Load throw. Results are keyed by each column's TableColumnName, not its Name, and
        /// each rule also takes the column's Datatype.
        /// </summary>
        public List<ColumnPreRulesList> ReadColumnsPreRules(string FileName, int CompId, DataSet dsComp)
        {

            if (FileName == "")
            {
                FileName = OpenFile(CompId, "", dsComp);
            }

            List<ColumnPreRulesList> rulesListForObjects = new List<ColumnPreRulesList>();

            var doc = new XmlDocument();
            doc.Load(FileName);
            var root = doc.DocumentElement;
            var rule = root.ChildNodes[0];
            if (rule == null)
            {
                return rulesListForObjects;
            }
            var nl = rule.ChildNodes;
            for (int i = 0; i < nl.Count; i++)
            {
                // Each column is parsed inside its own try block, so a column with a missing
                // attribute is logged and left out while the remaining columns are still read.
                try
                {
                    ColumnPreRulesList colRules = new ColumnPreRulesList();
                    colRules.ColumnName = nl[i].Attributes["TableColumnName"].Value;
                    List<Rule> list = new List<Rule>();

                    XmlNodeList cl = nl[i].ChildNodes;
                    for (int j = 0; j < cl.Count; j++)
                    {
                        Rule rd = new Rule();
                        // The element name is the rule type, matching how EditRuleMethod and
                        // OpenRuleMethod find rules.
                        rd.RuleType = cl[j].Name;
                        rd.ConditionColumn = cl[j].Attributes["TargetColumn"].Value;
                        rd.Condion = cl[j].Attributes["Condition"].Value;
                        rd.Value = cl[j].Attributes["Value"].Value;
                        if (cl[j].ChildNodes.Count > 0)
                        {
                            // A rule's first child is treated as the container of its where
                            // conditions.
                            var whereCondition = GetWhereCondition(cl[j].ChildNodes[0]);
                            rd.WhereCondion = whereCondition;
                        }
                        else
                        {
                            rd.WhereCondion = "";
                        }

                        if (cl[j].Attributes["Expression"] != null)
                        {
                            rd.Expression = cl[j].Attributes["Expression"].Value;
                        }
                        else
                        {
                            rd.Expression = "";
                        }

                        // format and exptype are required here, unlike Expression, which falls
                        // back to empty.
                        rd.Format = cl[j].Attributes["format"].Value;
                        rd.ExpressionOutPutType = cl[j].Attributes["exptype"].Value;
                        rd.DataType = nl[i].Attributes["Datatype"].Value.ToString();
                        list.Add(rd);
                    }

                    colRules.Ruleslist = list;
                    rulesListForObjects.Add(colRules);
                }
                catch (Exception ex1)
                {
                    Logger4Net.WriteException(ex1);
                }
            }

            return rulesListForObjects;
        }

        /// <summary>
        /// Joins the container's children with " and ", inserting the separator before every child
        /// after the first. For example, a value comparison (STATUS, =, A) followed by a length
        /// comparison (CODE, &lt;=, 5) gives STATUS = 'A' and Length(CODE) &lt;= 5. Element names
        /// match the rule constants case-insensitively.
        /// </summary>
        private string GetWhereCondition(XmlNode WhereNode)
        {
            XmlNodeList cl = WhereNode.ChildNodes;
            string Where = "";
            for (int j = 0; j < cl.Count; j++)
            {
                if (j != 0)
                {
                    Where = Where + " and ";
                }

                if (cl[j].Name.ToLower() == PrecheckRules.ValueComparisionInWhere.ToLower())
                {
                    Where = Where + cl[j].Attributes["TargetColumn"].Value.ToString() + " " + cl[j].Attributes["Condition"].Value.ToString() + " '" + cl[j].Attributes["Value"].Value.ToString() + "'";
                }
                else if (cl[j].Name.ToLower() == PrecheckRules.LengthComparisionInWhere.ToLower())
                {
                    Where = Where + "Length(" + cl[j].Attributes["TargetColumn"].Value.ToString() + ") " + cl[j].Attributes["Condition"].Value.ToString() + " " + cl[j].Attributes["Value"].Value.ToString();
                }
                else if (cl[j].Name.ToLower() == PrecheckRules.CompareToInWhere.ToLower())
                {
                    Where = Where + cl[j].Attributes["TargetColumn"].Value.ToString() + " " + cl[j].Attributes["Condition"].Value.ToString() + " " + cl[j].Attributes["Value"].Value.ToString();
                }
                else if (cl[j].Name.ToLower() == PrecheckRules.PlSqlExpressionInWhere.ToLower())
                {
                    // The expression form uses the Expression attribute in place of TargetColumn.
                    Where = Where + cl[j].Attributes["Expression"].Value.ToString() + " " + cl[j].Attributes["Condition"].Value.ToString() + " " + cl[j].Attributes["Value"].Value.ToString();
                }
            }

            return Where;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the handle, forces a garbage collection and suppresses finalization. The class
        /// declares no finalizer, so SuppressFinalize only matters for a derived type that adds
        /// one.
        /// </summary>
        public void Dispose()
        {
#pragma warning disable CA2213 // Disposable fields should be disposed
            this.handle.Dispose();
#pragma warning restore CA2213 // Disposable fields should be disposed
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
