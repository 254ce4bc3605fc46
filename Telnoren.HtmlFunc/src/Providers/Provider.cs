/*
 * Maps each analysis model interface to the class created for it and creates instances through
 * reflection. The single factory lives in a static readonly field, so a RegisterProvider call
 * affects every later GetProvider call in the process.
 */
using System;
using System.Collections.Generic;
using Telnoren.HtmlFunc.Models;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The factory the analysis creates its models with. Each interface starts registered with
    /// its class in Telnoren.HtmlFunc.Models; RegisterProvider swaps one.
    /// </summary>
    public static class Provider
    {
        private static readonly IProviderFactory factory = new ProviderFactory();
        public static IProviderFactory Factory
        {
            get { return factory; }
        }

        private class ProviderFactory : IProviderFactory
        {
            /// <summary>
            /// Keyed by interface type; the value is the class Activator instantiates. Registering
            /// a key again overwrites it, so the last registration wins.
            /// </summary>
            private readonly Dictionary<Type, Type> providers = new Dictionary<Type, Type>()
            {
                { typeof(IAnalyseResult), typeof(AnalyseResult) }, { typeof(ILayout), typeof(Layout) },
                { typeof(IPageSetting), typeof(PageSetting) }, { typeof(IPosition), typeof(Position) },
                { typeof(IHtmlPart), typeof(HtmlPart) }, { typeof(IHtmlBlockPart), typeof(HtmlBlockPart) },
                { typeof(IViewPart), typeof(ViewPart) }, { typeof(IDetail), typeof(Detail) },
                { typeof(IList), typeof(List) }, { typeof(IDataItem), typeof(DataItem) },
                { typeof(ILinkItem), typeof(LinkItem) }, { typeof(ILabel), typeof(Label) },
                { typeof(IMenu), typeof(Menu) }, { typeof(ICustom), typeof(Custom) },
                { typeof(IInnerPage), typeof(InnerPage) }, { typeof(IHtmlTag), typeof(HtmlTag) },
                { typeof(IHeadTag), typeof(HeadTag) }, { typeof(ITitleTag), typeof(TitleTag) },
                { typeof(IBodyTag), typeof(BodyTag) }, { typeof(IMetaTag), typeof(MetaTag) },
                { typeof(IImgTag), typeof(ImgTag) }, { typeof(IStyleTag), typeof(StyleTag) },
                { typeof(IScriptTag), typeof(ScriptTag) }, { typeof(IAnchorTag), typeof(AnchorTag) }
            };

            /// <summary>
            /// A new object on every call.
            /// </summary>
            public TProvider GetProvider<TProvider>()
            {
                // Example: GetProvider<ILayout>() finds Layout under typeof(ILayout) and calls its
                // public parameterless constructor. An interface that is not in the table throws
                // KeyNotFoundException, and a class without such a constructor makes Activator
                // throw.
                return (TProvider)Activator.CreateInstance(providers[typeof(TProvider)]);
            }

            public void RegisterProvider<TProvider>(Type provider)
            {
                // Rejects null, abstract classes, interfaces and types not assignable to
                // TProvider, so the cast in GetProvider holds for any type registered here.
                if (provider == null || provider.IsAbstract || provider.IsInterface || !typeof(TProvider).IsAssignableFrom(provider))
                    throw new ArgumentException(string.Format("{0} is no class implementing {1}.", provider, typeof(TProvider).FullName), "provider");
                providers[typeof(TProvider)] = provider;
            }
        }
    }
}
