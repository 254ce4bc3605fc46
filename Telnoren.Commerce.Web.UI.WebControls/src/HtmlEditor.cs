/*
 * Registers an HTML editor with MEF as an IWebControl that reports a fixed name and supports only
 * text data.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class HtmlEditor : IWebControl
    {
        public string Name
        {
            get { return "HtmlEditor"; }
        }

        /// <summary>
        /// The same list object is returned on every read, so any change a caller makes to it
        /// sticks.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
