/*
 * Registers a dropdown control with MEF as an IWebControl that accepts both text and numeric data.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class DropdownList : IWebControl
    {
        public string Name
        {
            get { return "DropdownList"; }
        }

        /// <summary>
        /// The order is Text then Number. The getter exposes this list directly, so callers see it
        /// and can alter it.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text,DataFormat.Number };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
