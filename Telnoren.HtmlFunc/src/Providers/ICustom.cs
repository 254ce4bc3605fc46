using System.Collections.Generic;
using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A region with free parameters.
    /// </summary>
    public interface ICustom : IFuncMarker
    {
        IList<KeyValuePair<string, string>> NativeParameters { get; set; }
    }
}
