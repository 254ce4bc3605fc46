/*
 * A tax percent tied to a country and a state string.
 */
namespace Telnoren.Commerce
{
    public interface ISubTax
    {
        int Id { get; set; }
        ICountry Country { get; set; }
        string State { get; set; }
        decimal Percent { get; set; }
    }
}
