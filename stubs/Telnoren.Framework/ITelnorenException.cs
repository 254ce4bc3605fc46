// Stands in for the maker's marker interface carried by the application's own exceptions.
namespace Telnoren
{
    public interface ITelnorenException
    {
    }
}
