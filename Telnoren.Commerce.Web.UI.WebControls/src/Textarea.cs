/*
 * Registers a multi-line text control with MEF as an IWebControl that reports a fixed name and
 * supports text data only.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class Textarea : IWebControl
    {
        public string Name
        {
            get { return "Textarea"; }
        }

        /// <summary>
        /// The getter returns this list itself, so changes made by callers persist on this
        /// instance.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
