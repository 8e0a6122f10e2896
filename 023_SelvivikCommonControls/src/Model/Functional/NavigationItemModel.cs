/*
 * Holds a navigation entry's display strings and its job as plain auto-properties that raise no
 * change notifications.
 */
namespace Selvivik.CommonControls.Model.Functional
{
    public class NavigationItemModel
    {
        public string Title { get; set; }

        public string Assertion_Message { get; set; }

        public string Text { get; set; }

        public string IconGlyph { get; set; }

        public JobBase Job { get; set; }
    }
}
