/*
 * Holds one page of a courseware: its background, order, size, paint path, cover path, and lists
 * of groups, files, materials, shapes and texts. The lists have no initializer, so each is null
 * until assigned; check before iterating.
 */
using System.Collections.Generic;

namespace Growing.AuthorwareCenter.Models
{
    public class PageModel
    {
        public string Id { get; set; }

        public string CoursewareId { get; set; }

        public int BackgroundType { get; set; }

        public string Background { get; set; }

        public string BackgroundId { get; set; }

        public int OrderNum { get; set; }

        public string PaintPath { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public string SlideCoverPath { get; set; }

        public List<PageGroupModel> GroupList { get; set; }

        public List<PageFileModel> PageFileList { get; set; }

        public List<PageMaterialModel> MaterialList { get; set; }

        public List<PageShapeModel> ShapeList { get; set; }

        public List<PageTextModel> TextList { get; set; }
    }
}
