/*
 * A named tarification group with an id and a Discount held as a double.
 */
namespace ApiSeldaBex.Entities
{
    public class TarificationGroupInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Discount { get; set; }
    }
}
