/*
 * Declares how to fetch a provider by generic type and register a Type to supply it.
 */
using System;

namespace Telnoren.HtmlFunc.Providers
{
    public interface IProviderFactory
    {
        TProvider GetProvider<TProvider>();
        void RegisterProvider<TProvider>(Type provider);
    }
}
