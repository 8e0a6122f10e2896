// Stand-in for Telerik UI for WPF: RadWizard and its pages, shown one at a time with the page's footer.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Telerik.Windows.Controls.Wizard;

namespace Telerik.Windows.Controls
{
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(WizardPage), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register(
            "FooterTemplate", typeof(DataTemplate), typeof(WizardPage), new PropertyMetadata(null));

        /// <summary>
        /// This template has no Back, Next, Finish or Cancel buttons, unlike RadWizard's pages. A
        /// footer shows only when the page sets a FooterTemplate.
        /// </summary>
        public WizardPage()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(TextElement.FontWeightProperty, FontWeights.Bold);
            header.SetValue(MarginProperty, new Thickness(0, 0, 0, 6));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            root.AppendChild(header);
            var footer = new FrameworkElementFactory(typeof(ContentPresenter));
            footer.SetValue(DockPanel.DockProperty, Dock.Bottom);
            footer.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(FooterTemplateProperty));
            footer.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("DataContext")
            { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            root.AppendChild(footer);
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(WizardPage)) { VisualTree = root };
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate FooterTemplate
        {
            get => (DataTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        /// <summary>The page's place in its wizard.</summary>
        public int Index { get; internal set; } = -1;
    }

    [ContentProperty("WizardPages")]
    public class RadWizard : ContentControl
    {
        public static readonly DependencyProperty SelectedPageIndexProperty = DependencyProperty.Register(
            "SelectedPageIndex", typeof(int), typeof(RadWizard), new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadWizard)d).ShowPage((int)e.NewValue)));

        public RadWizard()
        {
            WizardPages.CollectionChanged += (s, e) =>
            {
                for (int i = 0; i < WizardPages.Count; i++)
                    WizardPages[i].Index = i;
                if (SelectedPage == null || !WizardPages.Contains(SelectedPage))
                    ShowPage(SelectedPageIndex);
            };
        }

        public ObservableCollection<WizardPage> WizardPages { get; } = new ObservableCollection<WizardPage>();

        public int SelectedPageIndex
        {
            get => (int)GetValue(SelectedPageIndexProperty);
            set => SetValue(SelectedPageIndexProperty, value);
        }

        public WizardPage SelectedPage
        {
            get => Content as WizardPage;
            set
            {
                int index = WizardPages.IndexOf(value);
                if (index >= 0)
                    SelectedPageIndex = index;
            }
        }

        /// <summary>
        /// This stub never raises Completed, unlike RadWizard, which raises it when Finish is
        /// pressed.
        /// </summary>
        public event EventHandler<WizardCompletedEventArgs> Completed;

        private void ShowPage(int index)
        {
            if (index >= 0 && index < WizardPages.Count)
                Content = WizardPages[index];
        }
    }
}

namespace Telerik.Windows.Controls.Wizard
{
    public class WizardCompletedEventArgs : EventArgs
    {
    }
}
