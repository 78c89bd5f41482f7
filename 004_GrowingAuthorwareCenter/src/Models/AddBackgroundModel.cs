/*
 * Carries the fields for adding a background: its name, background and thumbnail strings, a
 * description and the adder's id.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class AddBackgroundModel
    {
        public string Id { get; set; }

        public string BackgroundName { get; set; }

        public string Background { get; set; }

        public string Thumbnail { get; set; }

        public string Description { get; set; }

        public string AdderId { get; set; }
    }
}
