/*
 * Turns a functional test case into a small flow diagram on behalf of the view model.
 * InitializeViewSource installs a TestCasesViewModel whose ManageTestCaseDiagramDesignerXml
 * delegate points at ManageTestCaseTasks. That handler has Add_Shape build a standalone RadDiagram
 * with a "GET" display shape and save it into the test case's DiagramDesingerXml. It then reads a
 * shape Id back out of that XML and passes it to AddSubTasks. The checkbox handler and
 * SetCurrentStep also reach the view model by casting DataSource, so they rely on
 * InitializeViewSource having run first.
 */
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using Telerik.Windows.Controls.Diagrams;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for TableauViewsWizard.xaml
    /// </summary>
    public partial class TableauViewsWizard : UserControl, IView
    {
        #region Constructors
        public TableauViewsWizard()
        {
            InitializeComponent();
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Assumes DataSource holds a TestCasesViewModel; another type fails the cast, and
                // a null one fails on the collection access, both landing in the catch, which only
                // logs.
                TestCasesViewModel vm = (TestCasesViewModel)this.DataSource;
                // IsChecked is nullable, so an indeterminate checkbox makes Value throw and no
                // selection changes.
                var checkValue = (sender as CheckBox).IsChecked.Value;
                // Copies the collection to a list so ForEach can set every view's IsSelected to
                // the checkbox state.
                vm.TableauViewsCollection.ToList().ForEach(t => t.IsSelected = checkValue);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        public IViewModel DataSource
        {
            get
            {
                // Returns DataContext only when it implements IViewModel, so an unrelated context
                // reads as null instead of throwing.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            // Replaces any existing view model; the delegate set here is what lets the view model
            // call back into ManageTestCaseTasks.
            DataSource = new TestCasesViewModel
            {
                ManageTestCaseDiagramDesignerXml = ManageTestCaseTasks
            };
        }
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                // The cast throws if DataSource is an IViewModel of another type.
                TestCasesViewModel testCasesViewModel = ((TestCasesViewModel)this.DataSource);
                testCasesViewModel.CurrentStep = currentStep;
            }
        }

        void ManageTestCaseTasks(FunctionalTestCaseModel tc)
        {
            try
            {
                // Must run first, because Add_Shape writes tc.DiagramDesingerXml, which the next
                // lines parse. If Add_Shape fails it shows its own alert, and the parse below then
                // works on whatever XML the test case holds, or throws into this catch.
                Add_Shape(tc);
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(tc.DiagramDesingerXml);

                // Reads the Id from the first child of the root's third child, the element
                // Add_Shape tagged with Name and BorderBrush. A document with fewer children fails
                // here, and AddSubTasks is skipped.
                XmlNode node = xdoc.DocumentElement.ChildNodes[2];
                String attribute_value = node.ChildNodes[0].Attributes["Id"].Value;
                TestCasesViewModel testCasesViewModel = ((TestCasesViewModel)this.DataSource);
                testCasesViewModel.AddSubTasks(tc, attribute_value);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        private void Add_Shape(FunctionalTestCaseModel testCase)
        {
            RadDiagram RadDiagram4Flow = new RadDiagram()
            {
                IsEditable = false,
                Position = new Point(0, 0),
                Zoom = 1,
                IsBackgroundSurfaceVisible = false
            };

            try
            {
                // FindResource throws when the key cannot be found, sending control to the alert
                // below.
                Style style4startstopdecisionio = (FindResource("RadDiagramShapeStyle")) as Style;
                // X position for the new shape, so with no earlier shapes it sits at 120.
                Double lastShapeX = 120;
                RadDiagramConnection connection = new RadDiagramConnection() { SourceConnectorPosition = "Right", TargetConnectorPosition = "Left", SourceCapType = Telerik.Windows.Diagrams.Core.CapType.None, TargetCapType = Telerik.Windows.Diagrams.Core.CapType.None, IsEditable = false };
                // Picks the rightmost shape at or beyond the running X as the connection source
                // and moves the new shape 180 past it. For example, shapes at X 120 and 300,
                // scanned in that order, move it to 300 and then to 480.
                foreach (RadDiagramShape item3 in RadDiagram4Flow.Shapes.OfType<RadDiagramShape>())
                {
                    RadDiagramShape RadiagramShapeItem = item3 as RadDiagramShape;
                    if (RadiagramShapeItem.X >= lastShapeX)
                    {
                        lastShapeX = RadiagramShapeItem.X + 180;
                        connection.Source = item3;
                    }
                }

                // Placed 80 by 40 at the computed X and a fixed Y of 30.
                var RadActionsDiagramShape = new RadDiagramShape() { Name = "GET", Width = 80, Height = 40, Position = new Point() { X = lastShapeX, Y = 30 } };
                RadActionsDiagramShape.Style = style4startstopdecisionio;
                RadActionsDiagramShape.Content = Get_Shape_Design("GET");
                RadActionsDiagramShape.Geometry = ShapeFactory.GetShapeGeometry(FlowChartShapeType.Display);

                ContextMenu contextMenu = new ContextMenu();
                MenuItem menuItem = new MenuItem();
                menuItem.Header = "Delete";
                // Tag carries the shape this menu item belongs to.
                menuItem.Tag = RadActionsDiagramShape;
                menuItem.Click += Delete_Click;
                contextMenu.Items.Add(menuItem);
                RadActionsDiagramShape.ContextMenu = contextMenu;
                connection.Target = RadActionsDiagramShape;
                // The connection is added only when a source shape was found, so a first shape
                // stands alone.
                if (connection.Source != null)
                    RadDiagram4Flow.Items.Add(connection);

                // Clears selection on every existing shape so that only the new shape ends up
                // selected.
                foreach (RadDiagramShape item2 in RadDiagram4Flow.Shapes.OfType<RadDiagramShape>())
                {
                    item2.IsSelected = false;
                }
                RadActionsDiagramShape.IsSelected = true;
                RadDiagram4Flow.Items.Add(RadActionsDiagramShape);
                RadDiagram4Flow.AutoFit();

                // Serializes the diagram and stores the XML on the test case before it is
                // post-edited below.
                testCase.DiagramDesingerXml = RadDiagram4Flow.Save();
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(testCase.DiagramDesingerXml);

                // Appends Name and BorderBrush to the root's third child's first child.
                // XmlAttributeCollection.Append replaces an attribute of the same name, so no
                // duplicates arise, and the edited text then overwrites the saved XML.
                XmlNode node = xdoc.DocumentElement.ChildNodes[2];
                XmlAttribute xmlnodename = xdoc.CreateAttribute("Name");
                xmlnodename.Value = "GET";
                XmlAttribute xmlnodeborderBrush = xdoc.CreateAttribute("BorderBrush");
                xmlnodeborderBrush.Value = "#FF00537A";
                node.ChildNodes[0].Attributes.Append(xmlnodename);
                node.ChildNodes[0].Attributes.Append(xmlnodeborderBrush);
                testCase.DiagramDesingerXml = xdoc.InnerXml;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // Besides logging, shows the message in an alert owned by the main window, wrapped
                // at 350 pixels.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "ERROR",
                    Owner = Application.Current.MainWindow as ContentControl
                });
            }
        }

        /// <summary>
        /// Builds shape content as a transparent horizontal panel holding the name upper-cased in
        /// black. A null Name throws at ToUpper.
        /// </summary>
        public  StackPanel Get_Shape_Design(String Name, Boolean isrunmode = false)
        {
            StackPanel stackPanelContent = new StackPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Background = new SolidColorBrush()
                {
                    Color = Colors.Transparent
                },
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Children =
                {
                    new TextBlock()
                    {
                        Text = Name.ToUpper() ,
                        Foreground = new SolidColorBrush()
                        {
                            Color = Colors.Black
                        },
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment=VerticalAlignment.Center,
                    }
                }
            };


            return stackPanelContent;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
