/*
 * Binds a validator to its parameter values and the error message for failed validation.
 */
using System.Collections.Generic;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce
{
    public interface IValidationRule
    {
        int Id { get; set; }
        IValidator Validator { get; set; }
        List<ValidatorParameter> Parameters { get; set; }
        string ErrorMessage { get; set; }
    }
}
