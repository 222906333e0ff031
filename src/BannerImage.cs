/*
 * Holds one banner entry: preview image address, optional video address, title, short and detailed
 * texts and the detail link, filled from list fields by BannerGallery.
 */
namespace SL.Banner.Rotator
{
    /// <summary>
    /// 轮播器中显示的每条数据的绑定类
    /// </summary>
    public class BannerImage 
    {
        /// <summary>
        /// 轮播图图片的地址
        /// </summary>
        public string Url { get; set; }
        public string VideoUrl { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string DetailedDescription { get; set; }
        public string ReadMoreUrl { get; set; }
     }
}
