namespace Telnoren.Commerce
{
    /// <summary>
    /// A variation of an ordered sale item, as name and value.
    /// </summary>
    public interface IOrderItemVariation
    {
        int Id { get; set; }
        string Name { get; set; }
        string Value { get; set; }
    }
}
