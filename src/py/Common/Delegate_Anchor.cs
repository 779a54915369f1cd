/*
 * Keeps the last Edit_Anchor sent in a static field and raises the static Get event on every
 * assignment to Send, the same relay shape as the classes in Delegate.cs.
 */
namespace py.Common
{
    public class Delegate_Anchor
    {
        public delegate void PropertyChangedEventHandler(py.Models.Edit_Anchor e);

        private static py.Models.Edit_Anchor edit_Anchor;
        public static event PropertyChangedEventHandler Get;

        public static py.Models.Edit_Anchor Send
        {
            get { return edit_Anchor; }
            // With no handler subscribed the value is only stored.
            set
            {
                edit_Anchor = value;
                Get?.Invoke(edit_Anchor);
            }
        }
    }
}
