using System;
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace Telnoren.Web.Areas.Commerce.Web.UI
{
    public static class DatePickerExtensions
    {
        /// <summary>
        /// The script finds the text box by the id the helper makes of the name (a dot becomes
        /// "_"), so the jQuery UI datepicker attaches to it.
        /// </summary>
        public static MvcHtmlString DatePicker(this HtmlHelper html, string name, object value)
        {
            var id = TagBuilder.CreateSanitizedId(name);
            // Braces are doubled because String.Format would otherwise read them as placeholders.
            var script = String.Format("<script type='text/javascript'>$(document).ready(function () {{$('#{0}').datepicker();}});</script>", id);
            return MvcHtmlString.Create(html.TextBox(name, value).ToString() + script);
        }
    }
}
