namespace Telnoren.Commerce
{
    /// <summary>
    /// A shop administrator: an actor with both roles, known by the login name it acts under.
    /// </summary>
    public interface IAdministrator : IEditor, IVistor
    {
        string UserName { get; set; }
    }
}
