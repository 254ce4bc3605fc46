namespace Telnoren.Commerce
{
    /// <summary>
    /// A custom field of an ordered product, as name and value.
    /// </summary>
    public interface IOrderItemCustomField
    {
        int Id { get; set; }
        string Name { get; set; }
        string Value { get; set; }
    }
}
