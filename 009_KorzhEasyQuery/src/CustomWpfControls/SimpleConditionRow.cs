/*
 * Builds one WPF row that shows and edits a single simple query condition. A constructor parses
 * the operator's display format into tokens and turns each into an element: an operator dropdown,
 * a base-expression list, value editors or literal text. A number button comes first, and a test
 * button and a combo box come last. Edits from the elements bubble up as ValueChanged to
 * OnXElementValueChanged. It finds the matching condition expression by position through
 * GetExpressionIndex and writes the new value back, unless EditMode forbids it. The operat and
 * baseExpr fields let the handlers tell those two elements apart from the value elements.
 */
using System;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Korzh.WpfControls;
using Korzh.EasyQuery.Shared;
using Expression = Korzh.EasyQuery.Query.Expression;

namespace Korzh.EasyQuery.CustomWpfControls
{
    public class SimpleConditionRow : XRow, IDisposable{
        /// <summary>
        /// Holds the operator dropdown built from the Operator token; stays null when the format
        /// has no such token. The handlers and GetExpressionIndex compare against it by reference.
        /// </summary>
        private ListXElement operat;
        /// <summary>
        /// Holds the element for the condition's base expression, so OnXElementValueChanged can
        /// route its changes to Condition.BaseExpr rather than to an indexed expression.
        /// </summary>
        private ListXElement baseExpr;

        public static readonly RoutedEvent ValueRequestEvent;
        public static readonly DependencyProperty ConditionProperty;
        
        /// <summary>
        /// Runs once per type: makes the type look up its own default style, registers the
        /// Condition dependency property, and registers ValueRequest as a bubbling routed event so
        /// ancestors of the row can handle it.
        /// </summary>
        static SimpleConditionRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleConditionRow), new FrameworkPropertyMetadata(typeof(SimpleConditionRow)));
            ConditionProperty = DependencyProperty.Register("Condition", typeof(Query.SimpleCondition), typeof(SimpleConditionRow));
            ValueRequestEvent = EventManager.RegisterRoutedEvent("ValueRequest", RoutingStrategy.Bubble, typeof(ValueRequestEventHandler), typeof(SimpleConditionRow));
        }

        /// <summary>
        /// Backed by a plain field. Only the constructor that takes a table name sets it, and that
        /// constructor passes it on to the queries of subquery elements.
        /// </summary>
        public string TableName
        {
            get { return _tbname; }
            set { _tbname = value; }
        }

        /// <summary>
        /// Wraps the routed event, so handlers may be attached here or on any ancestor, since the
        /// event bubbles. It is raised only for editors that are CustomValueEditor instances (see
        /// CreateXElement).
        /// </summary>
        public event ValueRequestEventHandler ValueRequest
        {
            add { AddHandler(ValueRequestEvent, value); }
            remove { RemoveHandler(ValueRequestEvent, value); }
        }

        /// <summary>
        /// Passes null for usedTables, which disables the parent-attribute expression kind and its
        /// menu item.
        /// </summary>
        public SimpleConditionRow(int level,Query.SimpleCondition condition)
            :this(level,condition,null)
        {
        }
      
        /// <summary>
        /// Read by the click and value-changed handlers at the time each event fires. Elements
        /// already built keep the mode given to their own constructors.
        /// </summary>
        public EditModeKind EditMode {
            get;set;
        }
                
        /// <summary>
        /// Defaults the edit mode to EditModeKind.All.
        /// </summary>
        public SimpleConditionRow(int level, Query.SimpleCondition condition, DataModel.TableList usedTables)
            : this(level, condition, usedTables, EditModeKind.All)
        {
        }

        SafeHandle handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(IntPtr.Zero, true);  

        private string _tbname = string.Empty;

        public SimpleConditionRow(int level, Query.SimpleCondition condition, DataModel.TableList usedTables, EditModeKind mode)
        {
            EditMode = mode;
            UsedTables = usedTables;
            Level = level;
            // Indents the row by 40 units per nesting level; for example, level 2 adds 80 to the
            // left margin.
            Margin = new Thickness(Margin.Left + Level * 40, Margin.Top, Margin.Right, Margin.Bottom);
            
            Condition = condition;

            // The number button always comes first, so GetExpressionIndex must skip it when
            // counting expression positions.
            Elements.Add(new ConditionButton(condition, EditMode)
            {
                Text = condition.FullNum,
                Value = condition.FullNum,
                Margin = new Thickness(7, 0, 0, 0)                               
            });
            
            // Without an operator or a display format, the row stops after the number button. It
            // then gets no test button, no combo box and no ValueChanged handler.
            if (Condition.Operator == null || String.IsNullOrEmpty(Condition.Operator.DisplayFormat.Trim())) return;

            var parser = new DisplayFormatParser();
            parser.Start(Condition.Operator.DisplayFormat);

            // Each pass turns one token of the display format into one element, in format order.
            // That order later decides which expression an element maps to.
            while (parser.Next())
            {
                if (parser.Token == DisplayFormatParser.TokenType.Operator) {

                    operat = new ListXElement() {
                        Value = Condition.Operator.ID,
                        Text = Condition.Operator.MainText
                    };
                    // Offers every operation of the base attribute as a choice. The current
                    // operator's ID is the selected value.
                    foreach (DataModel.Operator op in Condition.BaseAttr.Operations) {
                        ValueItem itm = new ValueItem(op.ID,op.Caption);
                        operat.Items.Add(itm);                        
                    }   
                    Elements.Add(operat);
                }
                else if (parser.Token == DisplayFormatParser.TokenType.Expression) {
                    // ExprNum counts from 1, so ExprNum 1 maps to Expressions[0].
                    Expression conExpr = Condition.Expressions[parser.ExprNum - 1];
                    // Uses a reference comparison: only the exact base expression object gets the
                    // attribute-tree list and the baseExpr field.
                    if (conExpr == Condition.BaseExpr) {
                        baseExpr = new ListXElement() {
                            Value = Condition.BaseExpr.Value,
                            Text = Condition.BaseExpr.Text
                        };
                        FillElementByEntityTree(baseExpr);                        
                        Elements.Add(baseExpr);
                    }
                    else 
                    {
                        XElement expr;

                        // The parent-attribute list is built only when UsedTables is known,
                        // because IsAnyTableUsedByAttr reads it. Otherwise the expression falls
                        // through to the later checks.
                        if (conExpr is ParentEntityAttrExpr && UsedTables != null)
                        {
                           expr = new ListXElement() 
                           { 
                               Text = conExpr.Text, 
                               Value = conExpr.Value 
                           };
                            FillParentElementByEntityTree((ListXElement) expr);
                            expr.ToolTip = QueryPanel.Texts.Get("CmdSwitchConditionType");
                            expr.MouseUp += xElementClickedHoldingCtrl;
                        }
                        else if (conExpr is EntityAttrExpr)
                        {
                            expr = new ListXElement()
                            {
                                Text = conExpr.Text,
                                Value = conExpr.Value
                            };
                            FillElementByEntityTree((ListXElement)expr);
                        }
                        else
                        {
                            // Any other expression kind gets an editor chosen from the base
                            // attribute and the current operator.
                            expr = CreateXElement();
                            // Subquery elements get the model and the outer query's used tables.
                            // Their condition changes are forwarded to the outer query so it
                            // learns of edits made inside the nested query.
                            if (expr is SubQueryXElement)
                            {
                                ((SubQueryXElement)expr).Model = condition.Model;
                                ((SubQueryXElement)expr).UsedTables = Condition.Query.GetUsedTables();
                                ((SubQueryXElement)expr).Query.ConditionsChanged += 
                                    (object o, Query.ConditionsChangeEventArgs e) => 
                                    {
                                        Condition.Query.OnSubQueryConditionsChanged(e);
                                    };
                            }
                            else if (expr is Korzh.EasyQuery.WpfControls.SubQueryXElement)
                            {
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).Model = condition.Model;
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).UsedTables = Condition.Query.GetUsedTables();
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).Query.ConditionsChanged +=
                                    (object o, Query.ConditionsChangeEventArgs e) =>
                                    {
                                        Condition.Query.OnSubQueryConditionsChanged(e);
                                    };
                            }
                            // Shows the localized "click here" prompt when either the text or the
                            // value is blank. OnXElementValueChanged ignores elements whose value
                            // equals that prompt.
                            expr.Text = String.IsNullOrWhiteSpace(conExpr.Text) || String.IsNullOrWhiteSpace(conExpr.Value)? QueryPanel.Texts.Get("StrClickHere") : conExpr.Text;
                            expr.Value = conExpr.Value;
                        }

                        // Subquery elements do not get the menu for switching expression type.
                        if (!(expr is SubQueryXElement) && !(expr is Korzh.EasyQuery.WpfControls.SubQueryXElement))
                        {
                            expr.ToolTip = QueryPanel.Texts.Get("CmdSwitchConditionType");
                            expr.MouseUp += xElementClickedHoldingCtrl;
                        }
                        
                        Elements.Add(expr);
                    }
                } 
                else if (parser.Token == DisplayFormatParser.TokenType.Text) {
                    // Literal text between tokens becomes a plain XElement of exactly that type,
                    // which GetExpressionIndex skips when counting.
                    XElement text  = new XElement();
                    text.Text = parser.TokenText;
                    text.Value = parser.TokenText;
                    Elements.Add(text);
                }
            }

            Elements.Add(new TestButton(condition, EditMode)
            {
                Text = "Test",
                Value = condition.FullNum,
            });
            ConditionComboBox cmb = new ConditionComboBox(condition, EditMode);
            Elements.Add(cmb);
            // Listens at the row level for ValueChanged bubbling up from any child element.
            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));
        }

        /// <summary>
        /// Builds the same way as the four-argument constructor, with two differences: it passes
        /// TableName to the queries of subquery elements, and it leaves out the test button for
        /// data-rule-wizard conditions.
        /// </summary>
        public SimpleConditionRow(int level, Query.SimpleCondition condition, DataModel.TableList usedTables, EditModeKind mode, string table_name)
        {
            EditMode = mode;
            UsedTables = usedTables;
            TableName = table_name;
            Level = level;
            Margin = new Thickness(Margin.Left + Level * 40, Margin.Top, Margin.Right, Margin.Bottom);

            Condition = condition;

            Elements.Add(new ConditionButton(condition, EditMode)
            {
                Text = condition.FullNum,
                Value = condition.FullNum,
                Margin = new Thickness(7, 0, 0, 0)
            });

            // As in the other constructor, returning here leaves the row without a combo box and
            // without the ValueChanged handler.
            if (Condition.Operator == null || String.IsNullOrEmpty(Condition.Operator.DisplayFormat.Trim())) return;

            var parser = new DisplayFormatParser();
            parser.Start(Condition.Operator.DisplayFormat);

            while (parser.Next())
            {
                if (parser.Token == DisplayFormatParser.TokenType.Operator)
                {

                    operat = new ListXElement()
                    {
                        Value = Condition.Operator.ID,
                        Text = Condition.Operator.MainText
                    };
                    foreach (DataModel.Operator op in Condition.BaseAttr.Operations)
                    {
                        ValueItem itm = new ValueItem(op.ID, op.Caption);
                        operat.Items.Add(itm);
                    }
                    Elements.Add(operat);
                }
                else if (parser.Token == DisplayFormatParser.TokenType.Expression)
                {
                    // ExprNum counts from 1 here as well.
                    Expression conExpr = Condition.Expressions[parser.ExprNum - 1];
                    if (conExpr == Condition.BaseExpr)
                    {
                        baseExpr = new ListXElement()
                        {
                            Value = Condition.BaseExpr.Value,
                            Text = Condition.BaseExpr.Text
                        };
                        FillElementByEntityTree(baseExpr);
                        Elements.Add(baseExpr);
                    }
                    else
                    {
                        XElement expr;

                        // Requires UsedTables for the same reason as in the other constructor.
                        if (conExpr is ParentEntityAttrExpr && UsedTables != null)
                        {
                            expr = new ListXElement()
                            {
                                Text = conExpr.Text,
                                Value = conExpr.Value
                            };
                            FillParentElementByEntityTree((ListXElement)expr);
                            expr.ToolTip = QueryPanel.Texts.Get("CmdSwitchConditionType");
                            expr.MouseUp += xElementClickedHoldingCtrl;
                        }
                        else if (conExpr is EntityAttrExpr)
                        {
                            expr = new ListXElement()
                            {
                                Text = conExpr.Text,
                                Value = conExpr.Value
                            };
                            FillElementByEntityTree((ListXElement)expr);
                        }
                        else
                        {
                            expr = CreateXElement();
                            if (expr is SubQueryXElement)
                            {
                                ((SubQueryXElement)expr).Model = condition.Model;
                                ((SubQueryXElement)expr).UsedTables = Condition.Query.GetUsedTables();
                                ((SubQueryXElement)expr).Query.TableName = TableName;
                                ((SubQueryXElement)expr).Query.ConditionsChanged +=
                                    (object o, Query.ConditionsChangeEventArgs e) =>
                                    {
                                        Condition.Query.OnSubQueryConditionsChanged(e);
                                    };
                            }
                            else if (expr is Korzh.EasyQuery.WpfControls.SubQueryXElement)
                            {
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).Model = condition.Model;
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).UsedTables = Condition.Query.GetUsedTables();
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).Query.TableName = TableName;
                                ((Korzh.EasyQuery.WpfControls.SubQueryXElement)expr).Query.ConditionsChanged +=
                                    (object o, Query.ConditionsChangeEventArgs e) =>
                                    {
                                        Condition.Query.OnSubQueryConditionsChanged(e);
                                    };
                            }
                            // Falls back to the localized prompt when the text or value is blank.
                            expr.Text = String.IsNullOrWhiteSpace(conExpr.Text) || String.IsNullOrWhiteSpace(conExpr.Value) ? QueryPanel.Texts.Get("StrClickHere") : conExpr.Text;
                            expr.Value = conExpr.Value;
                        }

                        if (!(expr is SubQueryXElement) && !(expr is Korzh.EasyQuery.WpfControls.SubQueryXElement))
                        {
                            expr.ToolTip = QueryPanel.Texts.Get("CmdSwitchConditionType");
                            expr.MouseUp += xElementClickedHoldingCtrl;
                        }

                        Elements.Add(expr);
                    }
                }
                else if (parser.Token == DisplayFormatParser.TokenType.Text)
                {
                    XElement text = new XElement();
                    text.Text = parser.TokenText;
                    text.Value = parser.TokenText;
                    Elements.Add(text);
                }
            }

            // Data-rule-wizard conditions get no test button. Because it is counted out in
            // GetExpressionIndex either way, this does not shift expression positions.
            if (!condition.Is_Data_Rule_Wizard)
            {
                Elements.Add(new TestButton(condition, EditMode)
                {
                    Text = "Test",
                    Value = condition.FullNum,
                });
            }

            ConditionComboBox cmb = new ConditionComboBox(condition, EditMode);
            Elements.Add(cmb);
            AddHandler(XElement.ValueChangedEvent, new RoutedEventHandler(OnXElementValueChanged));

        }
    
        /// <summary>
        /// Opens a menu on every mouse-up over a value element unless editing is off; the shown
        /// code checks no modifier key. Each item replaces the clicked element's expression in
        /// Condition.Expressions with a new expression of the chosen kind.
        /// </summary>
        void xElementClickedHoldingCtrl(object sender, MouseButtonEventArgs args) {
            if (EditMode == EditModeKind.None) return;
          
            var contextMenu = new System.Windows.Controls.ContextMenu();
                var constMenuItem = new MenuItem() {Header = QueryPanel.Texts.Get("ConditionTypeConstant"), Tag =sender};
                var attrMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("ConditionTypeAttribute"), Tag = sender };
                attrMenuItem.Click += (object o, RoutedEventArgs e) =>
                {
                    var changedExpr = (XElement) attrMenuItem.Tag;

                    // Tag carries the clicked element. The IndexOf check makes sure the element
                    // still belongs to this row before its position is used as an index.
                    if (Elements.IndexOf(changedExpr) != -1 && !(changedExpr is SubQueryXElement)) {

                        int i = GetExpressionIndex(changedExpr);
                        Condition.Expressions[i] = new EntityAttrExpr(Condition.Model, Condition.BaseAttr, null);
                    }
                };
                constMenuItem.Click += (object o, RoutedEventArgs e) =>
                {
                    var changedExpr = (XElement)attrMenuItem.Tag;

                    if (Elements.IndexOf(changedExpr) != -1 && !(changedExpr is SubQueryXElement))
                    {
                        int i = GetExpressionIndex(changedExpr);
                        // The new constant takes the base expression's data type, so the value it
                        // holds matches what it is compared with.
                        Condition.Expressions[i] = new Query.ConstExpr(Condition.BaseExpr.DataType);
                    }
                };
                contextMenu.Items.Add(constMenuItem);
                contextMenu.Items.Add(attrMenuItem);
                // The parent-attribute choice appears only when UsedTables is set, because
                // GetFirstParentAttr depends on it.
                if (UsedTables != null) {
                    var parentAttrMenuItem = new MenuItem() { Header = QueryPanel.Texts.Get("ConditionTypeParentAttribute"), Tag = sender };
                    parentAttrMenuItem.Click += (object o, RoutedEventArgs e) =>
                    {
                        var changedExpr = (XElement) attrMenuItem.Tag;

                        if (Elements.IndexOf(changedExpr) != -1 && !(changedExpr is SubQueryXElement))
                        {
                            int i = GetExpressionIndex(changedExpr);
                            // Starts the new parent expression at the first qualifying attribute
                            // from GetFirstParentAttr.
                            Condition.Expressions[i] = new ParentEntityAttrExpr(Condition.Model, GetFirstParentAttr());
                        }
                    };
                    contextMenu.Items.Add(parentAttrMenuItem);
                }

            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Turns an element's position in Elements into its index in Condition.Expressions. It
        /// counts back one for each earlier element that is not an expression: the number button,
        /// the operator, exact-type text elements and the trailing controls. For example, with
        /// [number button, base list, text, operator, value], the value is at 4, three earlier
        /// elements are skipped, and the result is 1. If the element is not in the row, IndexOf
        /// gives -1, the loop does not run, and -1 is returned.
        /// </summary>
        private int GetExpressionIndex(XElement xElement) {
            int res = Elements.IndexOf(xElement);
            int endIndex = res;
            for (int i = 0; i < endIndex; i++) {
                var el = Elements[i];
                // The check uses the exact type for XElement, so subclasses such as list or edit
                // elements still count as expressions.
                if (el == operat || el.GetType() == typeof(XElement) || el is ConditionButton || el is TestButton || el is ConditionComboBox)
                    res--;
            }
            return res;
        }

        private DataModel.EntityAttr GetFirstParentAttr()
        {
            // Takes the first sub-entity of the root that is used in conditions. From it, returns
            // the first attribute whose tables include a used table, or null when none qualifies.
            return (from a in (from entity in ((Query.SimpleCondition)Condition).Model.EntityRoot.SubEntities where entity.UseInConditions select entity).FirstOrDefault().Attributes
                    where IsAnyTableUsedByAttr(a) select a).FirstOrDefault();
        }

        /// <summary>
        /// Drops the old items and replaces the list with the entity tree built from the
        /// condition's model.
        /// </summary>
        private void FillElementByEntityTree(ListXElement element)
        {
            element.Items.Clear();
            element.Items = SharedMethods.CreateQPValueItemsFromDataModel(Condition.Model);
        }

        private void FillParentElementByEntityTree(ListXElement element)
        {
            element.Items.Clear();
            FillParentValueItemList(Condition.Model.EntityRoot, element.Items);
        }

        /// <summary>
        /// Walks the entity tree recursively, keeping only attributes used in conditions that touch
        /// a used table. A sub-entity becomes a group item and is added only if something below it
        /// qualified, so empty branches are left out.
        /// </summary>
        private void FillParentValueItemList(DataModel.Entity entity, ValueItemList items)
        {
            foreach (var attr in from a in entity.Attributes where a.UseInConditions && IsAnyTableUsedByAttr(a) select a)
            {
                ValueItem itm = new ValueItem(attr.ID, attr.Caption);
                items.Add(itm);
            }
            foreach (var subEntity in from e in entity.SubEntities where e.UseInConditions select e)
            {
                var itm = new ValueItem(subEntity.Name) { Children = new ValueItemList() };
                FillParentValueItemList(subEntity, itm.Children);
                if(itm.Children.Count>0)
                    items.Add(itm);
            }
        }

        /// <summary>
        /// Local constants never count as using a table. Any other attribute qualifies as soon as
        /// one of its tables is in UsedTables, which must not be null here.
        /// </summary>
        private bool IsAnyTableUsedByAttr(DataModel.EntityAttr attr)
        {
            if (attr.Kind == DataModel.EntAttrKind.LocalConst) return false;
            foreach (DataModel.Table tbl in attr.Tables) 
            {
                if (UsedTables.Contains(tbl))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the edited element by the event's original source. In EditModeKind.None, it only
        /// calls Changed() on the condition and copies nothing from the element.
        /// </summary>
        void OnXElementValueChanged(object sender, RoutedEventArgs e)
        {
            if (EditMode == EditModeKind.None) {
                ((Query.SimpleCondition)Condition).Changed();
                return;
            }
            // In ValuesOnly mode, an operator change is not applied; only Changed() is called.
            // Otherwise the new operator is looked up by ID and its main text is shown.
            if (e.OriginalSource == operat) {
                if (EditMode == EditModeKind.ValuesOnly) {
                    ((Query.SimpleCondition)Condition).Changed();
                } else {
                    Condition.Operator = ((Query.SimpleCondition)Condition).Model.Operators.FindByID(((XElement)operat).Value);
                    ((XElement)operat).Text = Condition.Operator.MainText;
                }
            }
            else if(e.OriginalSource == baseExpr) {
                // In FixedExpressions and ValuesOnly modes the base expression is not applied;
                // only Changed() is called.
                if (EditMode == EditModeKind.FixedExpressions || EditMode == EditModeKind.ValuesOnly) {
                    ((Query.SimpleCondition)Condition).Changed();
                } else {
                    Condition.BaseExpr.Value = ((XElement)baseExpr).Value;
                    Condition.BaseExpr.Text = ((XElement)baseExpr).Text;
                }

            }
            else {
                XElement expr = (XElement)e.OriginalSource;
                // Ignores elements that are not in this row and elements whose value still equals
                // the localized "click here" prompt.
                if (Elements.IndexOf(expr) == -1 || expr.Value == QueryPanel.Texts.Get("StrClickHere")) return;
                  
                int i = GetExpressionIndex(expr);
                // When the computed position is past the end of Expressions, the previous index is
                // used instead.
                if (i >= Condition.Expressions.Count()) i--;

                Condition.Expressions[i].Value = expr.Value;
                Condition.Expressions[i].Text = expr.Text;
            }            
        }

        /// <summary>
        /// Chooses an editor only when the base expression is an attribute: the attribute's value
        /// editor for the current operator supplies an XML definition that is turned into an
        /// element. Any other base expression gets a plain text edit element.
        /// </summary>
        private XElement CreateXElement()
        {
            if (Condition.BaseExpr is EntityAttrExpr)
            {
                var attrExpr = (EntityAttrExpr)Condition.BaseExpr;
                var attr = attrExpr.Attribute;

                ValueEditor editor = attr.GetValueEditor(Condition.Operator);
                CustomValueEditor custEditor = editor as CustomValueEditor;

                XElement element = CreateElementByXmlText(editor.XmlDefinition);

                // For a custom editor, a preview mouse-up raises ValueRequest from the row,
                // carrying the condition and the element's current value and text, so a handler
                // can supply the value.
                if (custEditor != null)
                {
                    element.PreviewMouseUp += (object o, System.Windows.Input.MouseButtonEventArgs e) =>
                    {
                        var args = new ValueRequestEventArgs(Condition, element.Value, element.Text, String.Empty, ValueRequestEvent);                    
                        RaiseEvent(args);
                    };
                }
                return element;
            }
            else
                return new EditXElement();
        }

        /// <summary>
        /// Backed by ConditionProperty rather than a field. Every read casts the stored value back
        /// to SimpleCondition.
        /// </summary>
        public Query.SimpleCondition Condition
        {
            get { return (Query.SimpleCondition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        protected XElement CreateElementByXmlText(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the XML document does not fetch external resources while
            // loading the editor definition.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return CreateElementByXmlNode(doc.DocumentElement);
        }

        protected XElement CreateElementByXmlNode(XmlNode node)
        {
            // The root element's local name decides which element type is created.
            var element = XElement.Create(node.LocalName);                
            if (element is ListXElement) {
                // Fills a list element's items from its ListName attribute before ParseXmlNode
                // reads the rest of the node.
                var advAttr = node.Attributes["ListName"];
                if (advAttr != null) {
                    AddItems(advAttr.Value, (ListXElement)element);
                }
            }

            element.ParseXmlNode(node);          
            
            return element;
        }

        public DataModel.TableList UsedTables {
            get;set;
        }

        /// <summary>
        /// Three built-in list names get fixed items: token values with localized captions. Any
        /// other name is handled by asking the host for the items.
        /// </summary>
        private void AddItems(string listName, ListXElement element) {
            if (listName == "BooleanValues") {
                element.Items.Add(new ValueItem("${true}", QueryPanel.Texts.Get("True")));
                element.Items.Add(new ValueItem("${false}", QueryPanel.Texts.Get("False")));
                return;
            }

            if (listName == "SpecDateValues") {
                element.Items.Add(new ValueItem("${Today}", QueryPanel.Texts.Get("Today")));
                element.Items.Add(new ValueItem("${Yesterday}", QueryPanel.Texts.Get("Yesterday")));
                element.Items.Add(new ValueItem("${Tomorrow}", QueryPanel.Texts.Get("Tomorrow")));                   
                element.Items.Add(new ValueItem("${FirstDayOfMonth}", QueryPanel.Texts.Get("FirstDayOfMonth")));
                element.Items.Add(new ValueItem("${FirstDayOfYear}", QueryPanel.Texts.Get("FirstDayOfYear")));
                return;
            }

            if (listName == "SpecTimeValues")
            {
                element.Items.Add(new ValueItem("${Now}", QueryPanel.Texts.Get("Now")));
                element.Items.Add(new ValueItem("${HourStart}", QueryPanel.Texts.Get("HourStart")));
                element.Items.Add(new ValueItem("${Midnight}", QueryPanel.Texts.Get("Midnight")));
                element.Items.Add(new ValueItem("${Noon}", QueryPanel.Texts.Get("Noon")));
                return;
            }

            // Asks for the items only once the row is loaded. The request is raised from the
            // element, so it can bubble to a handler that fills element.Items.
            this.Loaded += (object o, RoutedEventArgs e) =>
            { 
                var args = new ListRequestEventArgs(listName, element.Items, ListXElement.ListRequestEvent);
                element.RaiseEvent(args);
            };
        }

        /// <summary>
        /// Releases the SafeHandle field created along with the row.
        /// </summary>
        public void Dispose() {
            handle.Dispose();
        }
    }
}
