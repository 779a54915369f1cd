/*
 * Static holder for a shared template value: setting TemplateContent stores it and immediately
 * calls every subscriber with the new value.
 */
namespace py.Utils
{
    public class LDEventAggregator
    {
        public static event PropertyChangedEventHandler propertyChangedHandler_templateContent;

        public delegate void PropertyChangedEventHandler(object e);

        private static object templateContent;

        public static object TemplateContent
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                // The event is invoked directly, so at least one handler must be subscribed before
                // the first set.
                propertyChangedHandler_templateContent(templateContent);
            }
        }
    }
}
