/*
 * An article attached to a meeting, filled from the ArticleList of the meeting-info JSON.
 * ShowArticleCommand opens AticleLink in a BrowserWindow only when the link is non-empty.
 */
using System;

namespace Growing.MeetingLivePlugin.Models
{
    public class MeetingArticleModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string CoverImg { get; set; }
        public string Intro { get; set; }
        public int ViewNum { get; set; }
        public string AticleLink { get; set; }
        public DateTime AddDate { get; set; }
    }
}
