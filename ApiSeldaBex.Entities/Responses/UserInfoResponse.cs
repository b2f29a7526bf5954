/*
 * User summary made of a name, a Rating and a RegionDiscont value, both doubles.
 */
namespace ApiSeldaBex.Entities.Responses
{
    public class UserInfoResponse
    {
        public string Name { get; set; }
        public double Rating { get; set; }
        public double RegionDiscont { get; set; }
    }
}
