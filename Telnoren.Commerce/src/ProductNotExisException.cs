/*
 * Defines a serializable exception that derives from ApplicationException and implements
 * ITelnorenException; each of its constructors only passes its arguments on to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Web;

namespace Telnoren.Commerce
{
    [Serializable]
    public class ProductNotExisException:ApplicationException, ITelnorenException
    {
        public ProductNotExisException()
        {
        }

        public ProductNotExisException(string message) : base(message)
        {
        }

        public ProductNotExisException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Runtime serialization calls this constructor when it rebuilds the exception; together
        /// with the Serializable attribute, it lets instances be serialized and restored.
        /// </summary>
        protected ProductNotExisException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
