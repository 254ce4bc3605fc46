/*
 * Registers a checkbox list with MEF as an IWebControl that supports text data. Of these controls,
 * it alone also implements IMultiSelectable.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce.Web.UI.WebControls
{
    [Export(typeof(IWebControl))]
    public class CheckboxList:IWebControl,IMultiSelectable
    {
        public string Name
        {
            get { return "CheckboxList"; }
        }

        /// <summary>
        /// DataFormats hands out this same instance on every read, so changes by callers are kept.
        /// </summary>
        private List<DataFormat> _DataFormats = new List<DataFormat>() { DataFormat.Text };
        public List<DataFormat> DataFormats
        {
            get { return _DataFormats; }
        }
    }
}
