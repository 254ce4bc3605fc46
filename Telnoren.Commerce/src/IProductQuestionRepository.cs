/*
 * Declares storage for product questions; the product editor's Post calls its Post inside a
 * transaction context.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for product questions.
    /// </summary>
    public interface IProductQuestionRepository
    {
        IQueryable<IProductQuestion> ProductQuestions { get; }
        void Post(IProductQuestion productQuestion);
        void Put(IProductQuestion productQuestion);
        void Delete(IProductQuestion productQuestion);
    }
}
