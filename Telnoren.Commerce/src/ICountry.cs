namespace Telnoren.Commerce
{
    /// <summary>
    /// A country, keyed by CountryCode.
    /// </summary>
    public interface ICountry
    {
        string CountryCode { get; set; }
        string CountryName { get; set; }
    }
}
