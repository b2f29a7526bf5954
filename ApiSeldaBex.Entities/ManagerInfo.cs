/*
 * Identifies a manager by an integer id and a name.
 */
namespace ApiSeldaBex.Entities
{
    public class ManagerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
