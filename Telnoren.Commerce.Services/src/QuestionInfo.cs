/*
 * Holds one product question and its optional answer as plain settable data, with no checks
 * linking the fields; Product carries an array of these in its Questions property.
 */
using System;

namespace Telnoren.Commerce.Services
{
    public class QuestionInfo
    {
        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string questionBy;
        public string QuestionBy
        {
            get { return questionBy; }
            set { questionBy = value; }
        }
        private string question;
        public string Question
        {
            get { return question; }
            set { question = value; }
        }
        private string answer;
        public string Answer
        {
            get { return answer; }
            set { answer = value; }
        }
        private string answeredBy;
        public string AnsweredBy
        {
            get { return answeredBy; }
            set { answeredBy = value; }
        }
        /// <summary>
        /// Nullable, so a question without a recorded date stays null rather than defaulting to
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? questionDate;
        public DateTime? QuestionDate
        {
            get { return questionDate; }
            set { questionDate = value; }
        }
        private string questionEmail;
        public string QuestionEmail
        {
            get { return questionEmail; }
            set { questionEmail = value; }
        }
        /// <summary>
        /// Null when no answer date has been set; nothing here ties it to Answer or AnsweredBy
        /// being filled.
        /// </summary>
        private DateTime? answerDate;
        public DateTime? AnswerDate
        {
            get { return answerDate; }
            set { answerDate = value; }
        }
    }
}
