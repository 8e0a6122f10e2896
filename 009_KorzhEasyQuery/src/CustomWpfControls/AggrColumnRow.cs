/*
 * Shows one query result column whose expression is an aggregate function as a row of editable WPF
 * elements that reads like a phrase: a column button, a function list, "of", an attribute list,
 * "as", a caption box and a sort list. AggrColumnRow builds these elements from its Column in the
 * constructor. It then listens for the ValueChanged event that bubbles up from them. Each edit is
 * written back to the column when the current EditMode allows it; otherwise
 * Column.Parent.EndUpdate() is called. ColumnButton, the first element, opens a context menu that
 * removes, sorts, moves or retypes the column in its parent list, and each of these actions is
 * also gated by EditMode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Korzh.WpfControls;

namespace Korzh.EasyQuery.CustomWpfControls
{
    /// <summary>
    /// The column's Expr must be an AggrFuncExpr, because the constructor and the handlers cast it
    /// directly and any other expression type throws InvalidCastException.
    /// </summary>
    public class AggrColumnRow : XRow
    {
        /// <summary>
        /// Points WPF at the default style keyed by this type, so the row uses its own template
        /// rather than XRow's.
        /// </summary>
        static AggrColumnRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AggrColumnRow),
                new FrameworkPropertyMetadata(typeof(AggrColumnRow)));
        }

        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so there is no change callback, and assigning a new Column
        /// later does not rebuild the child elements.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof(Query.Column), typeof(AggrColumnRow));

   #endregion

        /// <summary>
        /// Read on every value change, so it governs which edits the handlers apply; the
        /// ColumnButton keeps its own copy, set once in the constructor.
        /// </summary>
        public QueryColumnsPanel.EditModeKind EditMode { get; set; }

        public Query.Column Column
        {
            get { return (Query.Column)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        /// <summary>
        /// Defaults to EditModeKind.All, under which every handler in this row and every command in
        /// the button's menu applies its change.
        /// </summary>
        public AggrColumnRow(Query.Column column)
            :this(column, QueryColumnsPanel.EditModeKind.All)
        {

        }

        /// <summary>
        /// Kept as fields so OnXElementValueChanged can tell which child raised a change by
        /// comparing references with OriginalSource.
        /// </summary>
        ListXElement sorting = new ListXElement();
        ListXElement baseExpr = new ListXElement();
        EditXElement title = new EditXElement();
        ListXElement aggrExpr = new ListXElement();


        public AggrColumnRow(Query.Column column, QueryColumnsPanel.EditModeKind mode)
        {

            // EditMode and Column are assigned first because FillElementByEntityTree and
            // FillAggrElement read Column (its Model, BaseAttr and Expr) rather than the
            // constructor parameter.
            this.EditMode = mode;
            Column = column;

            // Indents nested rows; with Level 2 the left margin grows by 80.
            Margin = new Thickness(Margin.Left + (Level * 40), Margin.Top, Margin.Right, Margin.Bottom);
            FillElementByEntityTree();

            title.Text = column.Caption;

            // Item values are the SortDirection names, so whichever Value is chosen can be turned
            // back into the enum with Enum.Parse in OnXElementValueChanged.
            sorting.Items.Add(new ValueItem("None", QueryPanel.Texts.Get("CmdNone")));
            sorting.Items.Add(new ValueItem("Ascending", QueryPanel.Texts.Get("CmdAscending")));
            sorting.Items.Add(new ValueItem("Descending", QueryPanel.Texts.Get("CmdDescending")));
            // The text key is built from the enum name: Ascending gives "CmdAscending", the same
            // key used for that item's caption above.
            sorting.Text = QueryPanel.Texts.Get("Cmd" + column.Sorting);
            sorting.Value = column.Sorting.ToString();
            
            // Must run before the function caption is read below, because when the expression has
            // no function yet this call assigns COUNT as the default.
            FillAggrElement(this.aggrExpr, (AggrFuncExpr)column.Expr);

            var msgColumnCount = new Korzh.WpfControls.XElement();
            msgColumnCount.Text = QueryPanel.Texts.Get("MsgOf");
            var msgForColumn = new Korzh.WpfControls.XElement();
            msgForColumn.Text = QueryPanel.Texts.Get("MsgAs");


            // The button receives EditMode through the initializer; the one-argument ColumnButton
            // constructor does not set it.
            this.Elements.Add(new ColumnButton(column) { EditMode = this.EditMode });
            this.Elements.Add(this.aggrExpr);
            this.Elements.Add(msgColumnCount);
            this.Elements.Add(this.baseExpr);
            this.Elements.Add(msgForColumn);
            this.Elements.Add(this.title);
            this.Elements.Add(this.sorting);

            this.aggrExpr.Text = ((AggrFuncExpr)Column.Expr).Function.Caption;

            // Registered on the row itself, so ValueChanged raised by any child element bubbles up
            // here and is dispatched by OriginalSource.
            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));

        }

        /// <summary>
        /// Rebuilds the function choices from the argument's data type: numeric types get SUM and
        /// AVG, numeric, date, time and string types get MIN and MAX, and COUNT is added for any
        /// type. A Date argument yields MIN, MAX, COUNT; an Int32 argument yields SUM, AVG, MIN,
        /// MAX, COUNT. Each function is added only if the model's AggrFunctions finds its ID, and
        /// the model comes from Column, not from the expression argument.
        /// </summary>
        internal void FillAggrElement(ListXElement entityElement, AggrFuncExpr expression)
        {
            entityElement.Items.Clear();

            if (TypeIsInList(expression.Argument.DataType, new DataType[] 
        {   DataType.Double, 
            DataType.Integer,
            DataType.Int64,
            DataType.Single,
            DataType.Byte,
            DataType.Int32,
            DataType.Int16  }
            ))
            {
                var fn = Column.Model.AggrFunctions.FindByID("SUM");
                if (fn != null)
                    entityElement.Items.Add(new ValueItem("SUM", fn.Caption));
                fn = Column.Model.AggrFunctions.FindByID("AVG");
                if (fn != null)
                    entityElement.Items.Add(new ValueItem("AVG", fn.Caption));
            }

            if (TypeIsInList(expression.Argument.DataType, new DataType[] 
        {   DataType.Double , 
            DataType.Date,
            DataType.Integer,
            DataType.Int64,
            DataType.Time, 
            DataType.DateTime, 
            DataType.String, 
            DataType.Single,
            DataType.Byte,
            DataType.Int32,
            DataType.Int16  }
            ))
            {
                var fn = Column.Model.AggrFunctions.FindByID("MIN");
                if (fn != null)
                    entityElement.Items.Add(new ValueItem("MIN", fn.Caption));
                fn = Column.Model.AggrFunctions.FindByID("MAX");
                if (fn != null)
                    entityElement.Items.Add(new ValueItem("MAX", fn.Caption));

            }

            // COUNT is also the fallback function: a null Function on the column's expression is
            // set to it here, but only when the model defines COUNT.
            var f = Column.Model.AggrFunctions.FindByID("COUNT");
            if (f != null)
            {
                entityElement.Items.Add(new ValueItem("COUNT", f.Caption));
                if(((AggrFuncExpr)(Column.Expr)).Function == null)
                    (Column.Expr as AggrFuncExpr).Function = Column.Model.AggrFunctions.FindByID("COUNT");
            }

        }

        /// <summary>
        /// Linear equality search; an empty list returns false.
        /// </summary>
        public static bool TypeIsInList(DataType type, DataType[] list)
        {
            foreach (var item in list)
                if (item == type)
                    return true;
            return false;
        }

        /// <summary>
        /// Each branch matches OriginalSource against one child. When EditMode forbids that edit,
        /// the column is left unchanged and Column.Parent.EndUpdate() is called instead.
        /// </summary>
        private void OnXElementValueChanged(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == title)
            {
                // Caption edits are refused in None, OrderOnly and SortingOnly modes; every other
                // mode writes the text into Column.Caption.
                if (EditMode == QueryColumnsPanel.EditModeKind.None || EditMode == QueryColumnsPanel.EditModeKind.OrderOnly || EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                    Column.Parent.EndUpdate();
                else
                Column.Caption = title.Text;

            }

            else if (e.OriginalSource == baseExpr)
            {   
                // Only FixedList and All allow a new base attribute. The new attribute's text and
                // value are both copied into the argument, and the function is reset to COUNT,
                // which FillAggrElement adds for every data type.
                if (EditMode != QueryColumnsPanel.EditModeKind.FixedList && EditMode != QueryColumnsPanel.EditModeKind.All)
                    Column.Parent.EndUpdate();
                else
            { 
                (Column.Expr as AggrFuncExpr).Argument.Text = baseExpr.Text;
               (Column.Expr as AggrFuncExpr).Argument.Value = baseExpr.Value;
                (Column.Expr as AggrFuncExpr).Function = Column.Model.AggrFunctions.FindByID("COUNT");
            
            }
                    
            }

            else if (e.OriginalSource == aggrExpr)
            {
                // The list's Value is a function ID added by FillAggrElement, such as "AVG", and
                // it is looked up again in the model's AggrFunctions.
                if (EditMode == QueryColumnsPanel.EditModeKind.None || EditMode == QueryColumnsPanel.EditModeKind.OrderOnly || EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                    Column.Parent.EndUpdate();
                else
                    (Column.Expr as AggrFuncExpr).Function = Column.Model.AggrFunctions.FindByID(aggrExpr.Value);
            }

            else if (e.OriginalSource == sorting)
            {
                // Sorting is accepted in the listed modes; others, such as None and OrderOnly,
                // reject it. Value is always one of the three names added in the constructor, so
                // Enum.Parse gets a valid SortDirection name.
                if (EditMode == QueryColumnsPanel.EditModeKind.FixedList || 
                    EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove || 
                    EditMode == QueryColumnsPanel.EditModeKind.All ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedColumns ||
                    EditMode == QueryColumnsPanel.EditModeKind.SortingOnly
                    )
                    Column.Sorting = (SortDirection)Enum.Parse(typeof(SortDirection), sorting.Value);
                else Column.Parent.EndUpdate();
             

            }

        }


        /// <summary>
        /// Fills the attribute list from the whole data model, then selects the column's current
        /// base attribute by its caption and ID.
        /// </summary>
        private void FillElementByEntityTree()
        {
            baseExpr.Items.Clear();
            

                    baseExpr.Items = Shared.SharedMethods.CreateQCValueItemsFromDataModel(Column.Model);

            baseExpr.Text = Column.BaseAttr.Caption;
            baseExpr.Value = Column.BaseAttr.ID;
        }
    }

    /// <summary>
    /// The template must contain a Button named PART_Button; that button shows this element's Text
    /// and opens a menu of column commands.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    public class ColumnButton : XElement
    {
        /// <summary>
        /// Null until a template containing PART_Button is applied.
        /// </summary>
        private Button button;
        private Query.Column column;

        static ColumnButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnButton),
                new FrameworkPropertyMetadata(typeof(ColumnButton)));
        }

        public QueryColumnsPanel.EditModeKind EditMode { get; set; }

        /// <summary>
        /// EditMode keeps its default unless the caller sets it, as AggrColumnRow does through an
        /// object initializer.
        /// </summary>
        public ColumnButton(Query.Column column)
        {
            this.column = column;
        }

        public ColumnButton(Query.Column column, QueryColumnsPanel.EditModeKind mode)
        {
            this.column = column;
            this.EditMode = mode;
        }

        /// <summary>
        /// Template children exist only after the template is applied, so the button is looked up
        /// here rather than in the constructor.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AttachToVisualTree();
        }


        private void AttachToVisualTree()
        {
            this.button = GetTemplateChild("PART_Button") as Button;

            // A template without PART_Button gets no menu, click handler or binding.
            if (this.button != null)
            {
                AddContextMenuItems();

                this.button.Click += new RoutedEventHandler(OnButtonClick);

                // Binds the button's Content to this element's Text, so the button caption follows
                // Text changes.
                Binding binding = new Binding("Text");
                binding.Source = this;

                button.SetBinding(ContentControl.ContentProperty, binding);
            }
        }

        /// <summary>
        /// Builds a fresh menu each time the template is applied. Every handler checks EditMode
        /// only when it is clicked, so a forbidden command still appears but does nothing.
        /// </summary>
        private void AddContextMenuItems()
        {
            button.ContextMenu = new ContextMenu();
            button.ContextMenu.MinWidth = 120;

            Style style = new Style(typeof(MenuItem));

            style.Resources.Add(SystemColors.HighlightBrushKey, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.AliceBlue));

            MenuItem sortMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdGroupSort") };

            MenuItem ascSortMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdAscending") };
            ascSortMenuItem.Click += delegate(object o, RoutedEventArgs e)
            {
                // Sort commands act only in All, FixedList, FixedColumnsDontMove and SortingOnly
                // modes.
                if (EditMode == QueryColumnsPanel.EditModeKind.All || 
                    EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove ||
                    EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                column.Sorting = SortDirection.Ascending;
            };
            sortMenuItem.Items.Add(ascSortMenuItem);
            var descSortMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdDescending") };
            descSortMenuItem.Click += delegate(object o, RoutedEventArgs e)
            {
                if (EditMode == QueryColumnsPanel.EditModeKind.All ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove ||
                    EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                column.Sorting = SortDirection.Descending;
            }; ;
            sortMenuItem.Items.Add(descSortMenuItem);
            var noneSortMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdNone") };
            noneSortMenuItem.Click += delegate(object o, RoutedEventArgs e)
            {
                if (EditMode == QueryColumnsPanel.EditModeKind.All ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                    EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove ||
                    EditMode == QueryColumnsPanel.EditModeKind.SortingOnly)
                    column.Sorting = SortDirection.None;
            }; ;
            sortMenuItem.Items.Add(noneSortMenuItem);
               
            var removeColumnMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdDeleteColumn") };
            removeColumnMenuItem.Click += delegate(object o, RoutedEventArgs e)
            {
                // Removal is allowed only in All mode.
                if (EditMode == QueryColumnsPanel.EditModeKind.All)
                    column.Parent.Remove(column);
            };


            button.ContextMenu.Items.Add(removeColumnMenuItem);

            button.ContextMenu.Items.Add(sortMenuItem);
            button.ContextMenu.Items.Add(new Separator());
       
            var moveUpMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdMoveUp") };
                   moveUpMenuItem.Click+= delegate(object o, RoutedEventArgs e)
                    {
                        // Moving works only in All, FixedList, FixedColumns and OrderOnly modes.
                        if (EditMode == QueryColumnsPanel.EditModeKind.All || 
                            EditMode == QueryColumnsPanel.EditModeKind.FixedList || 
                            EditMode == QueryColumnsPanel.EditModeKind.FixedColumns || 
                            EditMode == QueryColumnsPanel.EditModeKind.OrderOnly)
                        {
                            // Moves by one position using the column's current index; the first
                            // column stays where it is.
                            int i = column.Parent.IndexOf(column);
                            if (i > 0)
                                column.Parent.Move(i, i - 1);
                        }
                    };
          button.ContextMenu.Items.Add(moveUpMenuItem);

           var moveDownMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("CmdMoveDown") };
           moveDownMenuItem.Click+= delegate(object o, RoutedEventArgs e)
           {
               if (EditMode == QueryColumnsPanel.EditModeKind.All || 
                   EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                   EditMode == QueryColumnsPanel.EditModeKind.FixedColumns || 
                   EditMode == QueryColumnsPanel.EditModeKind.OrderOnly)
               {
                   int i = column.Parent.IndexOf(column);
                   // Keeps the last column in place and skips a column that is not found: with 3
                   // columns, index 2 does not move.
                   if (i >= 0 && i < column.Parent.Count - 1)
                       column.Parent.Move(i, i + 1);
               }
           };
            button.ContextMenu.Items.Add(moveDownMenuItem);

            // Type switching is offered for non-aggregate columns and for columns whose expression
            // is already an aggregate function.
            if (!column.Aggregate || column.Expr is AggrFuncExpr)
            {
                button.ContextMenu.Items.Add(new Separator());

                var simpleTypeItem = new MenuItem() { Header = QueryPanel.Texts.Get("ColTypeSimple"), IsCheckable = true };
                simpleTypeItem.Click += delegate(object o, RoutedEventArgs e)
                {
                    if (EditMode == QueryColumnsPanel.EditModeKind.All || 
                        EditMode == QueryColumnsPanel.EditModeKind.FixedList || 
                        EditMode == QueryColumnsPanel.EditModeKind.FixedColumns ||
                        EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove
                        )
                    {
                        // Swaps in a plain attribute column. Inserting at pos pushes the old
                        // column to pos+1, so removing it afterwards leaves the new one at the
                        // original index. Only Expr and Sorting carry over; the caption does not.
                        var pos = column.Parent.IndexOf(column);
                        column.Parent.Insert(pos,
                            new Query.Column()
                            {
                                Expr = new EntityAttrExpr(column.Model, column.BaseAttr, null),
                                Sorting = column.Sorting
                            });
                        column.Parent.Remove(column);
                    }
                };
                var aggrTypeItem = new MenuItem() { Header = QueryPanel.Texts.Get("ColTypeAggrFunc"), IsCheckable = true };
                aggrTypeItem.Click += delegate(object o, RoutedEventArgs e)
                {
                    if (EditMode == QueryColumnsPanel.EditModeKind.All || 
                        EditMode == QueryColumnsPanel.EditModeKind.FixedList ||
                        EditMode == QueryColumnsPanel.EditModeKind.FixedColumns ||
                        EditMode == QueryColumnsPanel.EditModeKind.FixedColumnsDontMove
                        )
                    {
                        var pos = column.Parent.IndexOf(column);
                        string funcName;
                        // SUM is chosen only for a numeric type that DataModel.RangeDataTypes also
                        // contains; any other type, such as String or a Date, gets COUNT.
                        if (DataModel.RangeDataTypes.Contains(column.BaseAttr.DataType))
                        {
                            if (AggrColumnRow.TypeIsInList(
                                column.BaseAttr.DataType,
                            new DataType[] 
                                        {   DataType.Double, 
                                            DataType.Integer,
                                            DataType.Int64,
                                            DataType.Single,
                                            DataType.Byte,
                                            DataType.Int32,
                                            DataType.Int16  }))
                                funcName = "SUM";
                            else funcName = "COUNT";
                        }
                        else funcName = "COUNT";

                        
                        
                        column.Parent.Insert(pos,
                            new Query.Column()
                                {
                                    Expr = new AggrFuncExpr(column.Model,
                                                   funcName,
                                                  new EntityAttrExpr(column.Model, column.BaseAttr, null)),
                                    Sorting = column.Sorting
                                }
                            );
                        column.Parent.Remove(column);
                    }
                };
                // The check marks reflect the current expression type; a column with any other
                // expression type shows neither item checked.
                simpleTypeItem.IsChecked = column.Expr is EntityAttrExpr;
                aggrTypeItem.IsChecked = column.Expr is AggrFuncExpr;
                button.ContextMenu.Items.Add(simpleTypeItem);
                button.ContextMenu.Items.Add(aggrTypeItem);
            }
        }

        /// <summary>
        /// A left click opens the same context menu directly below the button.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;
        }
    }
}
