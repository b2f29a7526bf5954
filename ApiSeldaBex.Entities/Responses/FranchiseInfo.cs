/*
 * A franchise with an id, a name, a description and the integer ids of its games.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class FranchiseInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int[] GamesIds { get; set; }
    }
}
