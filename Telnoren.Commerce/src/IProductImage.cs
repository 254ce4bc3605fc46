namespace Telnoren.Commerce
{
    /// <summary>
    /// An image file of a product; CoverImage marks the one shown first.
    /// </summary>
    public interface IProductImage
    {
        int Id { get; set; }
        string Name { get; set; }
        bool CoverImage { get; set; }
        IProduct Product { get; set; }
    }
}
