/*
 * Pairs a Link string with a Text string.
 */
namespace ApiSeldaBex.Entities.Configs
{
    public class RequiredLink
    {
        public string Text { get; set; }
        public string Link { get; set; }
    }
}
