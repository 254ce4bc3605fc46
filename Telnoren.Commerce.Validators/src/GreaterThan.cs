/*
 * Checks that a value is not below a configured minimum. The MinValue parameter decides how the
 * two are compared: as decimals if it parses as a number, otherwise as dates, otherwise as plain
 * strings. The class is exported through MEF under the IValidator contract, and GetParameters
 * describes the one parameter that Validate reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using System.ComponentModel.Composition;

namespace Telnoren.Commerce.Validators
{
    [Export(typeof(IValidator))]
    public class GreaterThan : IValidator
    {
        public string Name
        {
            get { return "GreaterThan"; }
        }

        public bool Validate(string value, List<ValidatorParameter> args)
        {
            // Only the first parameter named MinValue is used. If there is none or it is blank,
            // the check below is skipped and the value passes.
            string minValueParam = args.Where(i => i.Name == "MinValue").Select(i => i.Value).FirstOrDefault();

            if (!String.IsNullOrWhiteSpace(minValueParam))
            {
                decimal minNumber;
                DateTime dateTime;

                // Decimal is tried before DateTime, so a bound like "2020" is compared as a
                // number. Equal numbers pass: MinValue "100" with value "100" gives 100 > 100
                // false, so true, while value "99.5" fails.
                if (decimal.TryParse(minValueParam, out minNumber))
                {
                    try
                    {
                        // A value that is not a valid decimal makes Parse throw, and the catch
                        // turns that into a failed check.
                        if (minNumber > decimal.Parse(value))
                        {
                            return false;
                        }

                    }
                    catch
                    {
                        //invalid data format
                        return false;
                    }

                }
                else if (DateTime.TryParse(minValueParam, out dateTime))
                {
                    try
                    {
                        if (dateTime > DateTime.Parse(value))
                        {
                            return false;
                        }

                    }
                    catch
                    {
                        //invalid data format
                        return false;
                    }

                }
                else
                {
                    //from this point, all values are considered as String
                    if (minValueParam == value)
                    {
                        return false;
                    }

                    // Here the bound is neither numeric nor a date. Equal strings have already
                    // failed, and the value must sort after the bound under the default string
                    // ordering: MinValue "apple" with "banana" sorts to ["apple","banana"], so it
                    // passes.
                    List<String> list = new List<String> { minValueParam, value };
                    var ordered = list.OrderBy(i => i).ToList();

                    if (ordered[1] == minValueParam)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public List<ValidatorParameter> GetParameters()
        {
            return new List<ValidatorParameter>
            {
                new ValidatorParameter{ Name = "MinValue", Example="(100)"}
            };
        }
    }
}
