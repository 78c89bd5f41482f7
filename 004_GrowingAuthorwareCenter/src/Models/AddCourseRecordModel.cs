/*
 * Holds one course record to add: courseware, class, teacher and date, a summary, an integer share
 * field with its date, plus nested lists of student appraisals and record files.
 */
using System;
using System.Collections.Generic;

namespace Growing.AuthorwareCenter.Models
{
    public class AddCourseRecordModel
    {
        public string Id { get; set; }

        public string CoursewareId { get; set; }

        public string ClassId { get; set; }

        public string TeacherId { get; set; }

        public DateTime CourseDate { get; set; }

        public string Summary { get; set; }

        public int IsShare { get; set; }

        public DateTime ShareDate { get; set; }

        public List<CourseAppraiseModel> AppraiseList { get; set; }

        public List<RecordFileModel> FileList { get; set; }
    }
}
