namespace Telnoren.Commerce
{
    /// <summary>
    /// The kind of value a product attribute holds; stored as its number.
    /// </summary>
    public enum DataFormat
    {
        Text = 0,
        Number = 1,
        Date = 2,
        DateTime = 3
    }
}
