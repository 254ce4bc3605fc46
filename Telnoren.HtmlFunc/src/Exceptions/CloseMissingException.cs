/*
 * Reports a function comment whose closing token was not found; the description embeds the start
 * comment's full text, and the base class adds the file and location.
 */
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class CloseMissingException : FuncCommentNodeException
    {
        public CloseMissingException(string fileName, HtmlCommentNode startNode)
            : base(fileName, startNode)
        {
        }

        public override string ExceptionDescription
        {
            get
            {
                // Reads the start node's comment, so the node passed to the constructor must not
                // be null when the description is built.
                return string.Format("Can not find the close token of {0}.", this.ExceptionNode.Comment);
            }
        }
    }
}
