/*
 * Admin list of customer questions about products (paged, highest Id first), with posts that
 * answer or delete one. The repository is resolved from ContextContainer.Current on each use of
 * Repository and is never cached. Answer changes the stored question and saves it with Put through
 * the base Save.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.IoC;
using Telnoren.Web.Mvc.Paging;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/commerce/services/questions
    public class ProductQuestionController : ManagementController
    {
        /// <summary>
        /// Static, but resolved on every access, so each call gets whatever the current container
        /// returns.
        /// </summary>
        private static IProductQuestionRepository Repository
        {
            get { return ContextContainer.Current.Resolve<IProductQuestionRepository>(); }
        }

        public ActionResult Index(int? page)
        {
            return View(Repository.ProductQuestions.OrderByDescending(i => i.Id).ToPagedList(page ?? 1, Configuration.PageSize));
        }

        /// <summary>
        /// Stores the answer with the administrator's name and the time.
        /// </summary>
        [HttpPost]
        public ActionResult Answer(int id, string answer)
        {
            var question = Repository.ProductQuestions.FirstOrDefault(i => i.Id == id);
            if (question == null)
            {
                // An unknown id is answered as JSON errors, not as 404.
                return Json(new { errors = "The question cannot be found." });
            }
            question.Answer = answer;
            question.AnsweredBy = Actor.UserName;
            // DateTime.Now is the server's local time.
            question.AnswerDate = DateTime.Now;
            return Save<IProductQuestionRepository>(repository => repository.Put(question), () => Json(true));
        }

        [HttpPost]
        public ActionResult Delete(IProductQuestion question)
        {
            return Save<IProductQuestionRepository>(repository => repository.Delete(question), () => Json(true));
        }
    }
}
