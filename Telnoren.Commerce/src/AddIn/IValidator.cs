/*
 * Named validator that checks a string against a list of parameters, which it describes through
 * GetParameters, plus a named web control listing its data formats.
 */
using System.Collections.Generic;

namespace Telnoren.Commerce.AddIn
{
    public interface IValidator
    {
        string Name { get; }
        bool Validate(string value, List<ValidatorParameter> args);
        List<ValidatorParameter> GetParameters();
    }

    public interface IWebControl
    {
        string Name { get; }
        List<DataFormat> DataFormats { get; }
    }
}
