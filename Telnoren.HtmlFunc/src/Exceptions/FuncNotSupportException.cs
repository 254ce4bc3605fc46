/*
 * Reports an unsupported FuncType value, putting the value's runtime type name and its text into
 * the message.
 */
using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class FuncNotSupportException : BaseException
    {
        public const string MessageFormat = "{0} \"{1}\" is not support.";

        public FuncNotSupportException(FuncType type)
            : base(string.Format(MessageFormat, type.GetType().Name, type))
        { }
    }
}
