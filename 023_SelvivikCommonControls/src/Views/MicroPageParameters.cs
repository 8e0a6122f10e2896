/*
 * Lets the user edit a model's parameters either as plain text or as an XML document shown in a
 * tree. On Loaded the control becomes its own DataContext, so its XAML binds directly to these
 * properties. OK sends the XML when Is_xml is Visible, otherwise the text, in a page-parameters
 * save event with Id, Plan, Model_Type and Is_target, then closes the hosting RadWindow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.Views
{
    public partial class MicroPageParameters : UserControl, INotifyPropertyChanged
    {
        public MicroPageParameters()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(MicroPageParameters_Loaded);
        }

        void MicroPageParameters_Loaded(object sender, RoutedEventArgs e)
        {
            // Set on Loaded rather than in the constructor, so bindings resolve against this
            // control only once it is loaded.
            this.DataContext = this;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private bool _is_target;

        public bool Is_target
        {
            get { return _is_target; }
            set { _is_target = value; }
        }

        private BIModelType _Model_Type = BIModelType.Fixed;
        public BIModelType Model_Type
        {
            get { return _Model_Type; }
            // Model_Type and Plan raise PropertyChanged; Id and Is_target do not.
            set { _Model_Type = value; OnPropertyChanged("Model_Type"); }
        }

        private TestPlan _plan;
        public TestPlan Plan
        {
            get { return _plan; }
            set { _plan = value; OnPropertyChanged("Plan"); }
        }

        private string _Model_parameters;
        public string Model_parameters
        {
            get
            {
                // Null is normalized to empty, so the getter never returns null and btnOk_Click
                // never sends null text.
                if (string.IsNullOrEmpty(_Model_parameters) == true)
                {
                    _Model_parameters = string.Empty;
                }

                return _Model_parameters;
            }
            set { _Model_parameters = value; OnPropertyChanged("Model_parameters"); }
        }
        /// <summary>
        /// Visibility's default is Visible while _is_xml starts Collapsed, so text mode is active
        /// unless changed. Neither setter notifies bindings.
        /// </summary>
        private Visibility _is_text;
        public Visibility Is_text
        {
            
            get { return _is_text; }
            set { _is_text = value;  }
        }


        private Visibility _is_xml = Visibility.Collapsed;
        public Visibility Is_xml
        {

            get { return _is_xml; }
            set { _is_xml = value; }
        }
        private XmlDocument _xmldocument;
        public XmlDocument xmlDocument
        {
            get
            {
                // Lazily creates an empty document, so reading xmlDocument never yields null.
                if (_xmldocument == null)
                {
                    _xmldocument = new XmlDocument();

                }
                return _xmldocument;
            }
            set { _xmldocument = value; }
        }
        private void BindXMLDocument()
        {
            // BindXMLDocument reads the field, not the property, so it sees null until the getter
            // or setter has run; the tree is then cleared.
            if (_xmldocument == null)
            {
                xmlTree.ItemsSource = null;
                return;
            }
            XmlDataProvider xdp = new XmlDataProvider();
            xdp.Document = _xmldocument;

            Binding binding = new Binding();
            binding.Source = xdp;
            // Selects every child node of the document, so each top-level node becomes a root of
            // the tree.
            binding.XPath = "child::node()";
            xmlTree.SetBinding(TreeView.ItemsSourceProperty, binding);       

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            RadWindow w = this.ParentOfType<RadWindow>();
            try
            {
                string parametersText = string.Empty;
                // Only Visible counts as XML mode; Hidden or Collapsed sends Model_parameters.
                if (Is_xml == System.Windows.Visibility.Visible)
                {
                    parametersText = xmlDocument.OuterXml;
                }
                else
                {
                    parametersText = Model_parameters;
                }

                // The event's sender is textTree, and Tag carries the chosen string rather than a
                // collection.
                EventsHandler.RaiseOnPageParamtersSave(textTree, new CommonEventArgs { Tag = parametersText, Id = this.Id, Plan = this.Plan, ModelType = Model_Type, Is_target = Is_target });
            }
            catch (Exception ex)
            {
                // Failures are logged without rethrowing, so the window below still closes.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
            }

            if (w != null)
            {
                w.Owner = (ContentControl)System.Windows.Application.Current.MainWindow;
                w.Close();
            }
        }

           }
}
