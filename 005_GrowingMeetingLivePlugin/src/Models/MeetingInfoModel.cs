/*
 * Full details of one meeting, deserialized from the GetMeetingInfo response and bound as
 * MeetingInfo. Status, IsAllowReply and ReplyVideoUrl decide which controls UCMeetingInfoViewModel
 * shows.
 */
using System;
using System.Collections.Generic;

namespace Growing.MeetingLivePlugin.Models
{
    public class MeetingInfoModel
    {
        public string Id { get; set; }
        public string MeetingName { get; set; }
        public string Banner { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string TeacherName { get; set; }
        public string Organizer { get; set; }
        /// <summary>
        /// The values 0, 1 and 2 each select a different control in ShowMeetingInfo; any other
        /// value shows none of them.
        /// </summary>
        public int Status { get; set; }
        public string Intro { get; set; }
        public string LiveLink { get; set; }
        public string LivePassword { get; set; }
        /// <summary>
        /// Only the value 1 allows replay; any other value shows the no-support grid.
        /// </summary>
        public int IsAllowReply { get; set; }
        public string ReplyVideoUrl { get; set; }
        public List<MeetingArticleModel> ArticleList { get; set; }
        public int LimitUser { get; set; }
        public int IsPublic { get; set; }
        public List<string> LimitSchoolList { get; set; }

    }
}
