/*
 * Plain data carrier for one classroom usage record; with no JSON attributes, each public property
 * is serialized under its own name.
 */
using System;
using System.Collections.Generic;
using Growing.AuthorwareCore.Models;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using Quabetor.CoursewareLibPlugin.Models.Detail;

namespace Quabetor.CoursewareLibPlugin.Models
{
    /// <summary>
    /// 添加课堂使用记录模型
    /// </summary>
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
        /// <summary>
        /// Both lists stay null until a caller assigns them, since nothing here creates an empty
        /// list.
        /// </summary>
        public List<CourseAppraiseModel> AppraiseList { get; set; }
        public List<RecordFileModel> FileList { get; set; }
    }
}
