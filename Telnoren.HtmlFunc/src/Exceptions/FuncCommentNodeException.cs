/*
 * Base for errors tied to one HTML comment node in a named file. It keeps the file name and the
 * node, reads the line and position from the node, and builds Message from those plus
 * ExceptionDescription. Subclasses override ExceptionDescription to supply their own wording.
 */
using HtmlAgilityPack;
using System;
using System.Text;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class FuncCommentNodeException : BaseException
    {
        private string exceptionFile;
        private HtmlCommentNode exceptionNode;
        private string exceptionDescription;

        public FuncCommentNodeException(string fileName, HtmlCommentNode node)
        {
            this.ExceptionNode = node;
            this.ExceptionFile = fileName;
        }

        /// <summary>
        /// Builds four lines: file, line, position and description. Each AppendLine adds the
        /// platform newline, so the text ends with one.
        /// </summary>
        public override string Message
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendFormat("Exception File: {0}.", this.ExceptionFile).AppendLine();
                sb.AppendFormat("Exception Line: {0}.", this.ExceptionLine).AppendLine();
                sb.AppendFormat("Exception Line Position: {0}.", this.ExceptionLinePosition).AppendLine();
                sb.AppendFormat("Exception Description: {0}", this.ExceptionDescription).AppendLine();
                return sb.ToString();
            }
        }

        public string ExceptionFile
        {
            get
            {
                return this.exceptionFile;
            }

            private set
            {
                this.exceptionFile = value;
            }
        }

        public HtmlCommentNode ExceptionNode
        {
            get
            {
                return this.exceptionNode;
            }

            private set
            {
                this.exceptionNode = value;
            }
        }

        /// <summary>
        /// Read from the node on every access, so the node must not be null when Message is built.
        /// </summary>
        public int ExceptionLine
        {
            get
            {
                return this.ExceptionNode.Line;
            }
        }

        public int ExceptionLinePosition
        {
            get
            {
                return this.ExceptionNode.LinePosition;
            }
        }

        /// <summary>
        /// Virtual so each subclass can return wording built from its own fields.
        /// </summary>
        public virtual string ExceptionDescription
        {
            get
            {
                return this.exceptionDescription;
            }

            private set
            {
                this.exceptionDescription = value;
            }

        }
    }
}
