namespace Telnoren.Commerce
{
    /// <summary>
    /// Marker for an actor that may browse the shop and use its own cart, orders and tickets. The
    /// visitor behaviours are extension methods on it.
    /// </summary>
    public interface IVistor
    {
    }
}
