/*
 * Registers a numeric input with MEF as an IWebControl whose only supported data format is Number.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class Numeric : IWebControl
    {
        public string Name
        {
            get { return "Numeric"; }
        }

        /// <summary>
        /// DataFormats returns this field without copying it, so edits made through it persist.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Number };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
