/*
 * Two serializable exceptions report a missing product or a missing customer. Both derive from
 * ApplicationException and implement ITelnorenException, so a caller can catch either one through
 * that interface.
 */
using System;
using System.Runtime.Serialization;

namespace Telnoren.Commerce.Exceptions
{
    [Serializable]
    public class MissingProductException : ApplicationException, ITelnorenException
    {
        public MissingProductException() { }
        public MissingProductException(string message) : base(message) { }
        public MissingProductException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Lets the serialization runtime rebuild the exception from SerializationInfo when it is
        /// deserialized.
        /// </summary>
        protected MissingProductException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Has the same constructor set as MissingProductException, used for a missing customer.
    /// </summary>
    [Serializable]
    public class MissingCustomerException : ApplicationException, ITelnorenException
    {
        public MissingCustomerException() { }
        public MissingCustomerException(string message) : base(message) { }
        public MissingCustomerException(string message, System.Exception inner) : base(message, inner) { }
        protected MissingCustomerException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
