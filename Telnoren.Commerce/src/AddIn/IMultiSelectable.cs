namespace Telnoren.Commerce.AddIn
{
    /// <summary>
    /// Marks a web control that lets several of the attribute's selections be chosen at once.
    /// </summary>
    public interface IMultiSelectable
    {
    }
}
