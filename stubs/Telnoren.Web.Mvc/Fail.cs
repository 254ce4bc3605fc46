// Stands in for the maker's Telnoren.Web.Mvc.Fail: the JSON answer of a failed form post.
namespace Telnoren.Web.Mvc
{
    /// <summary>
    /// Serializes as {"failed":{"errors":[...]}}, the shape the payment editor also writes by hand
    /// (names are lower case because Json() writes property names as they are).
    /// </summary>
    public class Fail
    {
        public Fail(params string[] errors)
        {
            failed = new FailDetail { errors = errors };
        }

        public FailDetail failed { get; private set; }

        public class FailDetail
        {
            public string[] errors { get; set; }
        }
    }
}
