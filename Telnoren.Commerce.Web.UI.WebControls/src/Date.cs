/*
 * Registers a date control with MEF as an IWebControl whose single supported data format is Date
 * rather than Text.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class Date : IWebControl
    {
        public string Name
        {
            get { return "Date"; }
        }

        /// <summary>
        /// The list is returned as-is, not copied, by the getter below.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Date };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
