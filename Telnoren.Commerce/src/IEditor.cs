namespace Telnoren.Commerce
{
    /// <summary>
    /// Marker for an actor that may change shop data. The editor behaviours are extension methods
    /// on it.
    /// </summary>
    public interface IEditor
    {
    }
}
