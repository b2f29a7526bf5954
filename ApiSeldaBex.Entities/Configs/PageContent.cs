/*
 * A game page media item, either a screenshot or a video. Its Uri and Type are also exposed
 * through the read-only IPageContent interface.
 */
namespace ApiSeldaBex.Entities.Configs
{
    public class PageContent : IPageContent
    {
        public long Id { get; set; }
        public PageContentType Type { get; set; }
        public string Uri { get; set; }
        public string Hash { get; set; }
        public string Ext { get; set; }

        /// <summary>
        /// Copies all five fields into a new PageContent; none of them is a mutable reference, so
        /// the copy is independent.
        /// </summary>
        public PageContent Clone()
        {
            return new PageContent
            {
                Id = Id,
                Type = Type,
                Uri = Uri,
                Hash = Hash,
                Ext = Ext
            };
        }
    }

    public enum PageContentType
    {
        Screenshot,
        Video
    }

    public interface IPageContent
    {
        string Uri { get; }
        PageContentType Type { get; }
    }
}
