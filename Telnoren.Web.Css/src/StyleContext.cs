/*
 * Carries a single settable Website string, null until assigned.
 */
namespace Telnoren.Web.Css
{
    public class StyleContext
    {
        public string Website { get; set; }
    }
}
