// Stands in for the maker's Telnoren.Web.Mvc.UrlParameter<T>: a placeholder argument for Url.Action<T>.
namespace Telnoren.Web.Mvc
{
    /// <summary>
    /// Passed as an action argument inside Url.Action&lt;TController&gt; to leave that parameter out of
    /// the url, so a page script can add it later.
    /// </summary>
    public static class UrlParameter<T>
    {
        public static T Empty
        {
            get { return default(T); }
        }
    }
}
