/*
 * Reports a control type that appears in a function comment but cannot be handled here, keeping
 * the type string alongside the start comment given to the base class.
 */
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Exceptions
{
    public class ControlNotSupportException : FuncCommentNodeException
    {
        private string controlType;
        public ControlNotSupportException(string fileName, HtmlCommentNode startNode, string controlType)
            : base(fileName, startNode)
        {
            this.ControlType = controlType;
        }

        public string ControlType
        {
            get
            {
                return this.controlType;
            }

            private set
            {
                this.controlType = value;
            }
        }

        public override string ExceptionDescription
        {
            get
            {
                // Names only the control type, not the comment text; the file, line and position
                // are added by the base Message.
                return string.Format("Control type:{0} is not support.", this.ControlType);
            }
        }
    }
}
