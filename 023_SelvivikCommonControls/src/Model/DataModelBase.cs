namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Base of the data models that screens bind to: raises property change notifications.
    /// </summary>
    public abstract class DataModelBase : Telerik.Windows.Controls.ViewModelBase
    {
    }
}
