namespace Telnoren.Commerce
{
    /// <summary>
    /// The kind of value a product attribute holds; stored as its number.
    /// </summary>
    public enum DataFormat
    {
        Text = 0,
        Number = 1,
        DateTime = 2,
        Date = DateTime
    }
}
