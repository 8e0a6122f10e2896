/*
 * Contract for a view with home and selection flags and a DisposeView cleanup call.
 */
namespace Selvivik.Entities
{
    public interface IModuleView
    {
        bool IsHome { get; set; }

        bool IsSelected { get; set; }

        void DisposeView();
    }
}
