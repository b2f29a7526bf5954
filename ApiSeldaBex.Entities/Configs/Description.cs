/*
 * Pairs a description's Content string with a type tag whose only value is Text.
 */
namespace ApiSeldaBex.Entities.Configs
{
    public class Description
    {
        public DescriptionType Type { get; set; }
        public string Content { get; set; }
    }

    public enum DescriptionType
    {
        Text
    }
}
