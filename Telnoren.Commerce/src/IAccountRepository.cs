using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for shop administrators, who are known by UserName.
    /// </summary>
    public interface IAccountRepository
    {
        IQueryable<IAdministrator> Administrators { get; }
        void Post(IAdministrator administrator);
        void Delete(IAdministrator administrator);
    }
}
