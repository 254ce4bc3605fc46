namespace Telnoren.Commerce
{
    /// <summary>
    /// 图片分类ID
    /// </summary>
    public enum ImageCategory
    {
        /// <summary>
        /// 品牌
        /// </summary>
        BrandLogo = 1,
        /// <summary>
        /// 分类
        /// </summary>
        CategoryPhoto = 2,
        /// <summary>
        /// 产品缩略图
        /// </summary>
        ProductThumbnail = 3,
        /// <summary>
        /// 产品图片
        /// </summary>
        ProductImage = 4,
    }
}
