/*
 * Reports a function comment placed inside another where that nesting is not allowed. The base
 * node is the inner comment and InclusiveNode is the enclosing one.
 */
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class FuncNestingErrorException : FuncCommentNodeException
    {
        private HtmlCommentNode inclusiveNode;

        public FuncNestingErrorException(string fileName, HtmlCommentNode node, HtmlCommentNode inclusiveNode)
            : base(fileName, node)
        {
            this.InclusiveNode = inclusiveNode;
        }

        public HtmlCommentNode InclusiveNode
        {
            get
            {
                return this.inclusiveNode;
            }

            private set
            {
                this.inclusiveNode = value;
            }
        }

        public override string ExceptionDescription
        {
            get
            {
                // The inner comment's text comes first and the enclosing one's second; both nodes
                // are read here, so neither may be null.
                return string.Format("Can not nest {0} in {1}.", this.ExceptionNode.Comment, this.InclusiveNode.Comment);
            }
        }
    }

}
