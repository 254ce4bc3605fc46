namespace Telnoren.Commerce
{
    /// <summary>
    /// The storefront's actor: a visitor, who may use the visitor behaviours only.
    /// </summary>
    public class Vistor : IVistor
    {
    }
}
