using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Korzh.EasyQuery.ModelEditor
{
    /// <summary>
    /// The data-model editor: builds a query model (one entity per table, one attribute per column)
    /// from the tables and schemas it is given, writes it into the DBModel's DataModelXml and shows
    /// it in a window, where OK stores it in the source's repository under the name given (a new
    /// model gets its id there).
    /// </summary>
    public class ModelEditorForm : Window
    {
        private readonly TreeView tree = new TreeView();
        private readonly TextBox modelName = new TextBox { Margin = new Thickness(4) };
        private int schemaTimeout;
        private Repository repository;
        private RuleDataModel stored;

        public ModelEditorForm()
        {
            this.Title = "Data Model";
            this.Width = 600;
            this.Height = 500;
            Button close = new Button { Content = "OK", Width = 80, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => this.StoreModel();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            DockPanel name = new DockPanel();
            DockPanel.SetDock(name, Dock.Top);
            name.Children.Add(new TextBlock { Text = "Name", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            name.Children.Add(this.modelName);
            panel.Children.Add(close);
            panel.Children.Add(name);
            panel.Children.Add(this.tree);
            this.Content = panel;
        }

        public int ModelId { get; set; }

        public DataModel Model { get; private set; }

        /// <summary>True once a model has been built or changed here.</summary>
        public bool IsDirty { get; private set; }

        public string Default_Schema_Name { get; set; }

        /// <summary>The time limit (seconds) the caller sets for schema reads.</summary>
        public void SetSchemaTimeout(int seconds)
        {
            this.schemaTimeout = seconds;
        }

        /// <summary>
        /// Builds the model from the source's tables (its children, whose children are the columns),
        /// kept to the given table names when there are any, and stores it in source.DataModelXml.
        /// </summary>
        public Task ModelEditorFormConstructorMethod(bool loadAll, DBModel source, List<string> tables, bool isNew, List<string> schemas, bool readOnly, string context, int sourceId = 0, int targetId = 0, int modelId = 0)
        {
            if (modelId != 0)
            {
                this.ModelId = modelId;
            }
            this.repository = source.Repository;
            if (this.ModelId != 0 && this.repository != null)
            {
                this.stored = DBManager.GetDataModel(this.repository, this.ModelId);
                this.modelName.Text = this.stored.Model_Name;
            }
            DataModel model = new DataModel();
            IEnumerable<DBModel> children = source.Children != null ? source.Children.Cast<DBModel>() : Enumerable.Empty<DBModel>();
            foreach (DBModel table in children)
            {
                if (tables != null && tables.Count > 0 && !tables.Contains(table.Name, StringComparer.InvariantCultureIgnoreCase))
                {
                    continue;
                }
                DataModel.Entity entity = new DataModel.Entity(table.Name) { UserData = source.Owner_Name };
                if (table.Children != null)
                {
                    foreach (DBModel column in table.Children)
                    {
                        entity.Attributes.Add(NewAttribute(table.Name, column.Name));
                    }
                }
                model.EntityRoot.SubEntities.Add(entity);
                model.Tables.Add(new DataModel.DbTable(table.Name, source.Owner_Name));
            }
            if (schemas != null && schemas.Count > 0 && string.IsNullOrEmpty(this.Default_Schema_Name))
            {
                this.Default_Schema_Name = schemas[0];
            }
            this.SetModel(model);
            source.DataModelXml = this.Get_Model_Data_String();
            this.IsDirty = isNew || this.IsDirty;
            return Task.CompletedTask;
        }

        /// <summary>Builds the model from a table: one entity named after it, one attribute per column.</summary>
        public Task SetSchemaAllString(DataTable table)
        {
            DataModel model = new DataModel();
            DataModel.Entity entity = new DataModel.Entity(table.TableName) { UserData = this.Default_Schema_Name };
            foreach (DataColumn column in table.Columns)
            {
                entity.Attributes.Add(NewAttribute(table.TableName, column.ColumnName));
            }
            model.EntityRoot.SubEntities.Add(entity);
            model.Tables.Add(new DataModel.DbTable(table.TableName, this.Default_Schema_Name));
            this.SetModel(model);
            return Task.CompletedTask;
        }

        /// <summary>The model as XML: its entities with their schema and attributes.</summary>
        public string Get_Model_Data_String()
        {
            if (this.Model == null)
            {
                return string.Empty;
            }
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter xml = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                {
                    xml.WriteStartElement("DataModel");
                    foreach (DataModel.Entity entity in this.Model.EntityRoot.SubEntities)
                    {
                        xml.WriteStartElement("Entity");
                        xml.WriteAttributeString("Name", entity.Name);
                        xml.WriteAttributeString("Schema", Convert.ToString(entity.UserData));
                        foreach (DataModel.EntityAttr attribute in entity.Attributes)
                        {
                            xml.WriteStartElement("Attribute");
                            xml.WriteAttributeString("ID", attribute.ID);
                            xml.WriteAttributeString("Caption", attribute.Caption);
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Stores the model shown (its name, tables and XML) through DBManager: a new one is saved
        /// and takes the id the repository gives it, a saved one is updated; then the window closes.
        /// </summary>
        private void StoreModel()
        {
            try
            {
                if (this.repository != null && this.Model != null)
                {
                    RuleDataModel dataModel = this.stored ?? new RuleDataModel();
                    dataModel.Id = this.ModelId;
                    dataModel.Model_Name = this.modelName.Text;
                    dataModel.Model_Tables = string.Join(",", this.Model.EntityRoot.SubEntities.Select(e => e.Name));
                    dataModel.Model_XML = this.Get_Model_Data_String();
                    dataModel.ModifiedDate = DateTime.Now;
                    if (this.ModelId == 0)
                    {
                        DBManager.SaveDataModel(this.repository, dataModel);
                        this.ModelId = dataModel.Id;
                    }
                    else
                    {
                        DBManager.UpdateDataModel(this.repository, dataModel);
                    }
                    this.stored = dataModel;
                    this.IsDirty = true;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                MessageBox.Show(this, ex.Message, "Alert");
            }
        }

        private static DataModel.EntityAttr NewAttribute(string table, string column)
        {
            DataModel.EntityAttr attribute = new DataModel.EntityAttr { ID = table + "." + column, Caption = column, Kind = DataModel.EntAttrKind.Data };
            attribute.Tables.Add(new DataModel.Table(table));
            return attribute;
        }

        private void SetModel(DataModel model)
        {
            this.Model = model;
            this.IsDirty = true;
            this.tree.Items.Clear();
            foreach (DataModel.Entity entity in model.EntityRoot.SubEntities)
            {
                TreeViewItem item = new TreeViewItem { Header = entity.Name };
                foreach (DataModel.EntityAttr attribute in entity.Attributes)
                {
                    item.Items.Add(attribute.Caption);
                }
                this.tree.Items.Add(item);
            }
        }
    }
}
