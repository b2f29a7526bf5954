/*
 * Minimal game identity made of an integer id and a name.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class GameInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
