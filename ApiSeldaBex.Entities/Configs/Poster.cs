/*
 * A poster reference made of a Uri string and a hash string.
 */
namespace ApiSeldaBex.Entities.Configs
{
    public class Poster
    {
        public string Uri { get; set; }
        public string Hash { get; set; }
    }
}
