/*
 * Reports that a parameter key was not found in a function comment, keeping the key so the
 * description can name it next to the comment text.
 */
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class ParameterEmptyException : FuncCommentNodeException
    {
        private string parameterKey;
        public ParameterEmptyException(string fileName, HtmlCommentNode node, string parameterKey)
            : base(fileName, node)
        {
            this.ParameterKey = parameterKey;
        }

        public string ParameterKey
        {
            get
            {
                return this.parameterKey;
            }

            private set
            {
                this.parameterKey = value;
            }
        }

        public override string ExceptionDescription
        {
            get
            {
                // The key is shown in quotes, followed by the comment's full text.
                return string.Format("Can not find the parameter key \"{0}\" in {1}.", ParameterKey, ExceptionNode.Comment);
            }
        }
    }
}
