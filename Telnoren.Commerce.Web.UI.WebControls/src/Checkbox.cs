/*
 * Registers a checkbox control with MEF as an IWebControl that reports a fixed name and supports
 * text data only.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class Checkbox : IWebControl
    {
        public string Name
        {
            get { return "Checkbox"; }
        }

        /// <summary>
        /// The getter returns this list itself rather than a copy, so any edit a caller makes
        /// persists.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
