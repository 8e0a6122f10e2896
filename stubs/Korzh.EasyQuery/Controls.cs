// Stand-in for Korzh EasyQuery (not served): the query-builder controls. XElement is one editable
// piece of a row (plain text, a list to pick from, or a text box), XRow a line of them, XPanel a
// list of rows. Each control builds its own template, with the named parts its type declares, so
// subclasses show and work without a theme.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Korzh.EasyQuery;

namespace Korzh.WpfControls
{
    public class XElement : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(XElement), new PropertyMetadata(null));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(string), typeof(XElement), new PropertyMetadata(null));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XElement));

        public XElement()
        {
            Template = BuildTemplate();
            VerticalAlignment = VerticalAlignment.Center;
            Margin = new Thickness(2, 0, 2, 0);
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Makes the element an editor definition names: EDIT (text box), LIST (pick list), CUSTOM (value asked for by the ValueRequest event), SUBQUERY.</summary>
        public static XElement Create(string name)
        {
            switch ((name ?? "").ToUpperInvariant())
            {
                case "EDIT": return new EditXElement();
                case "LIST": return new ListXElement();
                case "CUSTOM": return new XElement();
                case "SUBQUERY": return new SubQueryXElement();
                default: throw new ArgumentException("Unknown value editor: " + name, nameof(name));
            }
        }

        /// <summary>Takes the Text and Value attributes of an editor definition, where given.</summary>
        public virtual void ParseXmlNode(XmlNode node)
        {
            var text = node.Attributes?["Text"];
            if (text != null) Text = text.Value;
            var value = node.Attributes?["Value"];
            if (value != null) Value = value.Value;
        }

        protected void OnValueChanged()
        {
            RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
        }

        protected virtual FrameworkElementFactory BuildVisual()
        {
            var part = GetType().GetCustomAttributes<TemplatePartAttribute>(true).FirstOrDefault(p => p.Name == "PART_Button");
            if (part != null)
            {
                var button = new FrameworkElementFactory(typeof(Button), "PART_Button");
                button.SetValue(Control.PaddingProperty, new Thickness(4, 0, 4, 0));
                return button;
            }
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent });
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            return text;
        }

        private ControlTemplate BuildTemplate()
        {
            return new ControlTemplate(GetType()) { VisualTree = BuildVisual() };
        }
    }

    /// <summary>Shows its Text as a link; a click offers the Items (nested by Children) and a pick sets Value and Text.</summary>
    public class ListXElement : XElement
    {
        public static readonly RoutedEvent ListRequestEvent = EventManager.RegisterRoutedEvent(
            "ListRequest", RoutingStrategy.Bubble, typeof(ListRequestEventHandler), typeof(ListXElement));

        public ValueItemList Items { get; set; } = new ValueItemList();

        protected override FrameworkElementFactory BuildVisual()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent });
            text.SetValue(TextBlock.ForegroundProperty, Brushes.Blue);
            text.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            text.SetValue(FrameworkElement.CursorProperty, Cursors.Hand);
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            return text;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var menu = new ContextMenu { PlacementTarget = this, Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom };
            AddItems(menu.Items, Items);
            if (menu.Items.Count > 0) menu.IsOpen = true;
        }

        private void AddItems(ItemCollection target, ValueItemList items)
        {
            foreach (var item in items)
            {
                var mi = new MenuItem { Header = item.Text };
                if (item.Children != null && item.Children.Count > 0)
                    AddItems(mi.Items, item.Children);
                else
                {
                    var picked = item;
                    mi.Click += (o, a) =>
                    {
                        Value = picked.Value;
                        Text = picked.Text;
                        OnValueChanged();
                    };
                }
                target.Add(mi);
            }
        }
    }

    public delegate void ListRequestEventHandler(object sender, ListRequestEventArgs e);

    /// <summary>Asks a handler up the tree to fill a named list.</summary>
    public class ListRequestEventArgs : RoutedEventArgs
    {
        public ListRequestEventArgs(string listName, ValueItemList items, RoutedEvent routedEvent) : base(routedEvent)
        {
            ListName = listName;
            Items = items;
        }

        public string ListName { get; }
        public ValueItemList Items { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((ListRequestEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>A text box; leaving it or pressing Enter takes the typed text as Value and Text.</summary>
    public class EditXElement : XElement
    {
        protected override FrameworkElementFactory BuildVisual()
        {
            var box = new FrameworkElementFactory(typeof(TextBox));
            box.SetBinding(TextBox.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
            box.SetValue(FrameworkElement.MinWidthProperty, 60.0);
            box.AddHandler(UIElement.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((o, e) => Commit((TextBox)o)));
            box.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler((o, e) => { if (e.Key == Key.Enter) Commit((TextBox)o); }));
            return box;
        }

        private static void Commit(TextBox box)
        {
            var owner = (EditXElement)box.TemplatedParent;
            if (owner == null || box.Text == owner.Text && box.Text == owner.Value) return;
            box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            owner.Value = box.Text;
            owner.OnValueChanged();
        }
    }

    public class XElementList : ObservableCollection<XElement>
    {
    }

    /// <summary>One line of elements, indented by its Level.</summary>
    public class XRow : Control
    {
        public XRow()
        {
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetValue(ItemsControl.ItemsSourceProperty, Elements);
            var panel = new FrameworkElementFactory(typeof(WrapPanel));
            items.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            Template = new ControlTemplate(GetType()) { VisualTree = items };
        }

        public XElementList Elements { get; } = new XElementList();

        public int Level { get; set; }
    }

    public class XRowList : ObservableCollection<XRow>
    {
    }

    /// <summary>A list of rows (PART_ListBox) in a grid (PART_Grid), with a line for adding rows (PART_NewRowTextBlock) below it.</summary>
    public class XPanel : Control
    {
        private const string PanelTemplate =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
            "<Grid x:Name='PART_Grid'><Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>" +
            "<ListBox x:Name='PART_ListBox' Grid.Row='0' ItemsSource='{Binding Rows, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<TextBlock x:Name='PART_NewRowTextBlock' Grid.Row='1' Margin='4'/></Grid></ControlTemplate>";

        public XPanel()
        {
            Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(PanelTemplate);
        }

        public XRowList Rows { get; } = new XRowList();
    }

    /// <summary>Shows a condition's number.</summary>
    public class ConditionButton : XElement
    {
        public ConditionButton(Query.SimpleCondition condition, EditModeKind mode)
        {
            Condition = condition;
            EditMode = mode;
            FontWeight = FontWeights.Bold;
        }

        public Query.SimpleCondition Condition { get; }
        public EditModeKind EditMode { get; }
    }

    /// <summary>The test button of a condition row; shows its Text.</summary>
    public class TestButton : XElement
    {
        public TestButton(Query.SimpleCondition condition, EditModeKind mode)
        {
            Condition = condition;
            EditMode = mode;
        }

        public Query.SimpleCondition Condition { get; }
        public EditModeKind EditMode { get; }
    }

    /// <summary>The options box of a condition row; shows its Text.</summary>
    public class ConditionComboBox : XElement
    {
        public ConditionComboBox(Query.SimpleCondition condition, EditModeKind mode)
        {
            Condition = condition;
            EditMode = mode;
        }

        public Query.SimpleCondition Condition { get; }
        public EditModeKind EditMode { get; }
    }
}

namespace Korzh.EasyQuery
{
    /// <summary>An element that holds a sub-query of a condition.</summary>
    public class SubQueryXElement : Korzh.WpfControls.XElement
    {
        public DataModel Model { get { return Query.Model; } set { Query.Model = value; } }
        public DataModel.TableList UsedTables { get; set; }
        public Query Query { get; } = new Query();
    }
}

namespace Korzh.EasyQuery.WpfControls
{
    /// <summary>An element that holds a sub-query of a condition.</summary>
    public class SubQueryXElement : Korzh.WpfControls.XElement
    {
        public DataModel Model { get { return Query.Model; } set { Query.Model = value; } }
        public DataModel.TableList UsedTables { get; set; }
        public Query Query { get; } = new Query();
    }
}
