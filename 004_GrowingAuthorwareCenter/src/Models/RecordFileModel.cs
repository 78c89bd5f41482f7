/*
 * Describes one file attached to a course record: its record id, name, path, thumbnail, an integer
 * file type and the date added.
 */
using System;

namespace Growing.AuthorwareCenter.Models
{
    public class RecordFileModel
    {
        public string Id { get; set; }

        public string RecordId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string Thumbnail { get; set; }

        public int FileType { get; set; }

        public DateTime AddDate { get; set; }
    }
}
