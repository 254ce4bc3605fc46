/*
 * Matches a value against a regular expression taken from the Pattern parameter. The class is
 * exported through MEF as an IValidator.
 */
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using System.ComponentModel.Composition;

namespace Telnoren.Commerce.Validators
{
    [Export(typeof(IValidator))]
    public class Regex : IValidator
    {
        public string Name
        {
            get { return "Regex"; }
        }

        public bool Validate(string value, List<ValidatorParameter> args)
        {
            // Only the first parameter named Pattern is used, and the expression is built anew on
            // each call.
            string pattern = args.Where(i => i.Name == "Pattern").Select(i => i.Value).FirstOrDefault();
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
            // IsMatch succeeds if the pattern matches anywhere in the value, unless the pattern
            // itself is anchored.
            return regex.IsMatch(value);
        }

        public List<ValidatorParameter> GetParameters()
        {
            return new List<ValidatorParameter>
            {
                new ValidatorParameter{ Name = "Pattern", Example="(100)"}
            };
        }
    }
}
