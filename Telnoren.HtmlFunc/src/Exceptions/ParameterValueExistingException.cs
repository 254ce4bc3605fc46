/*
 * Reports a parameter value that already exists within a function comment, keeping both the key
 * and the value along with the node passed to the base.
 */
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class ParameterValueExistingException : FuncCommentNodeException
    {

        private string parameterKey;
        private string parameterValue;

        /// <summary>
        /// The key and value are stored as given; nothing checks them for null or empty.
        /// </summary>
        public ParameterValueExistingException(string fileName, HtmlCommentNode node, string parameterKey, string parameterValue)
            : base(fileName, node)
        {
            this.ParameterKey = parameterKey;
            this.ParameterValue = parameterValue;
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

        public string ParameterValue
        {
            get
            {
                return this.parameterValue;
            }

            private set
            {
                this.parameterValue = value;
            }
        }

        public override string ExceptionDescription
        {
            get
            {
                // Only the value and the comment text appear in the description; ParameterKey
                // stays available to callers who catch the exception.
                return string.Format("The parameter value \"{0}\" in \"{1}\" is exisiting.", this.ParameterValue, this.ExceptionNode.Comment);
            }
        }
    }
}
