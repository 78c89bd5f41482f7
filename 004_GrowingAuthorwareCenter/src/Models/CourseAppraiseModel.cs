/*
 * Holds one student's appraisal: the appraisal id, the student's id, name and header photo, and
 * the text.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class CourseAppraiseModel
    {
        public string AppraiseId { get; set; }

        public string StudentId { get; set; }

        public string StudentName { get; set; }

        public string HeaderPhoto { get; set; }

        public string AppraiseContent { get; set; }
    }
}
