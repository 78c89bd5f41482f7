/*
 * Carries a type to add with its name, description, an integer order number and adder id.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class AddTypeModel
    {
        public string Id { get; set; }

        public string TypeName { get; set; }

        public string Description { get; set; }

        public int OrderNum { get; set; }

        public string AdderId { get; set; }
    }
}
