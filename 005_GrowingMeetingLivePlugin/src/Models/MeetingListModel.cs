/*
 * A summary row for one meeting, deserialized from the GetMeetingList response into the paged
 * MeetingList. Id is the key used to skip duplicates and to open the detail window.
 */
using System;
using System.Collections.Generic;

namespace Growing.MeetingLivePlugin.Models
{
    public class MeetingListModel
    {
        public string Id { get; set; }
        public string MeetingName { get; set; }
        public string Banner { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string TeacherName { get; set; }
        public string Organizer { get; set; }
        public int Status { get; set; }
        public int LimitUser { get; set; }
        public int IsPublic { get; set; }
        public List<string> LimitSchoolList { get; set; }
    }
}
