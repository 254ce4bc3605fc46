/*
 * Requires a value that is present and not made only of whitespace. The class takes no parameters.
 */
using System;
using System.Collections.Generic;
using Telnoren.Commerce.AddIn;
using System.ComponentModel.Composition;

namespace Telnoren.Commerce.Validators
{
    [Export(typeof(IValidator))]
    public class Required : IValidator
    {
        public string Name
        {
            get { return "Required"; }
        }

        public bool Validate(string value, List<ValidatorParameter> args)
        {

            // Null, empty and whitespace-only strings such as "  " fail, and anything else passes.
            return value != null && !String.IsNullOrWhiteSpace(value);
        }

        public List<ValidatorParameter> GetParameters()
        {
            return new List<ValidatorParameter>();
        }
    }
}
