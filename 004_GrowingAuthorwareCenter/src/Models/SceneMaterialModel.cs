/*
 * Links one material to a scene, with an order number and the adder id.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class SceneMaterialModel
    {
        public string Id { get; set; }

        public string SceneId { get; set; }

        public MaterialListModel Material { get; set; }

        public int OrderNum { get; set; }

        public string AdderId { get; set; }
    }
}
