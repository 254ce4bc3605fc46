using System;

namespace Telnoren.HtmlFunc.Exceptions
{
    /// <summary>
    /// Common base of the errors raised while analysing a page.
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException()
        { }

        public BaseException(string message)
            : base(message)
        { }
    }
}
