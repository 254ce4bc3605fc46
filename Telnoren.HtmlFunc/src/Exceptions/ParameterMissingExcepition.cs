/*
 * Reports a parameter key that is absent from a named function; the message puts the key before
 * the function name, the reverse of the argument order.
 */
namespace Telnoren.HtmlFunc.Exceptions
{
    public class ParameterMissingExcepition : BaseException
    {
        public const string MessageFormat = "Can not find the parameter key \"{0}\" in func {1}.";

        public ParameterMissingExcepition(string func, string parameterKey)
            : base(string.Format(MessageFormat, parameterKey, func))
        { }
    }
}
