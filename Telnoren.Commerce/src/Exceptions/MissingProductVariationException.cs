/*
 * An exception type that adds no behaviour beyond ApplicationException and the ITelnorenException
 * marker. Its constructors pass the message and inner exception straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Telnoren.Commerce.Exceptions
{
    [Serializable]
    public class MissingProductVariationException : ApplicationException, ITelnorenException
    {
        public MissingProductVariationException() { }
        public MissingProductVariationException(string message) : base(message) { }
        public MissingProductVariationException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds the exception from SerializationInfo during deserialization, as the
        /// Serializable pattern expects.
        /// </summary>
        protected MissingProductVariationException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
