namespace Telnoren.Commerce.ProductAttributes.Definition
{
    /// <summary>
    /// Tells custom fields and variations apart where both are stored as product attributes.
    /// </summary>
    public enum ProductAttributeEntityType
    {
        CustomField = 0,
        Variation = 1
    }
}
