/*
 * Describes a scene to add: its name, path, thumbnail, scene type id, description and adder,
 * together with the list of materials that belong to it.
 */
using System.Collections.Generic;

namespace Growing.AuthorwareCenter.Models
{
    public class AddSceneModel
    {
        public string Id { get; set; }

        public string SceneName { get; set; }

        public string ScenePath { get; set; }

        public string Thumbnail { get; set; }

        public string SceneTypeId { get; set; }

        public string Description { get; set; }

        public string AdderId { get; set; }

        public List<MaterialListModel> Materials { get; set; }
    }
}
