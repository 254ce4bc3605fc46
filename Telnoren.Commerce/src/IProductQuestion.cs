using System;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A visitor's question about a product and the shop's answer.
    /// </summary>
    public interface IProductQuestion
    {
        int Id { get; set; }
        IProduct Product { get; set; }
        string Question { get; set; }
        string QuestionBy { get; set; }
        string QuestionEmail { get; set; }
        DateTime QuestionDate { get; set; }
        string Answer { get; set; }
        string AnsweredBy { get; set; }
        DateTime? AnswerDate { get; set; }
    }
}
