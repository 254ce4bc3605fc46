/*
 * Registers a single text box with MEF as an IWebControl that reports a fixed name and supports
 * text data only.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class Textbox : IWebControl
    {
        public string Name
        {
            get { return "Textbox"; }
        }

        /// <summary>
        /// This instance is handed out uncopied by DataFormats, so any caller edit is kept.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
