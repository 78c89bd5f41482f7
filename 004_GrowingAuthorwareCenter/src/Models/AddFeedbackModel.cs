/*
 * Carries one feedback entry to add: its text, the adder's id and an E_Feedback_Type category.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class AddFeedbackModel
    {
        public string Id { get; set; }

        public string FeedbackContent { get; set; }

        public string AdderId { get; set; }

        public E_Feedback_Type FeedbackType { get; set; }
    }
}
