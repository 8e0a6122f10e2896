/*
 * Contract for a view holding an IViewModel data source, an initialization call and a
 * progress-step setter.
 */
namespace Selvivik.Entities
{
    public interface IView
    {
        IViewModel DataSource { get; set; }
        void InitializeViewSource();
        void SetCurrentStep(ProgressBarItem step);
    }
}
