/*
 * Checks a value against an optional upper bound and an optional lower bound, each applied in the
 * same way as LessThan and GreaterThan. The maximum is tested first, then the minimum, and the
 * first failing test returns false at once. Each bound chooses its own comparison mode, so one can
 * be numeric while the other is compared as a string. The class is exported through MEF as an
 * IValidator, and GetParameters lists Minimum and Maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using System.ComponentModel.Composition;

namespace Telnoren.Commerce.Validators
{
    [Export(typeof(IValidator))]
    public class Range : IValidator
    {
        public string Name
        {
            get { return "Range"; }
        }

        public bool Validate(string value, List<ValidatorParameter> args)
        {
            // Each bound takes the first parameter with its name. Either may be missing or blank,
            // and then only the other bound is checked, or none at all.
            string maxParam = args.Where(i => i.Name == "Maximum").Select(i => i.Value).FirstOrDefault();
            string minParam = args.Where(i => i.Name == "Minimum").Select(i => i.Value).FirstOrDefault();

            if (!String.IsNullOrWhiteSpace(maxParam))
            {
                decimal maxNumber;
                DateTime dateTime;

                // Numeric parsing wins over date parsing. With Maximum "100", the value "100"
                // passes and "150" fails, and a non-number fails through the catch.
                if (decimal.TryParse(maxParam, out maxNumber))
                {
                    try
                    {
                        if (maxNumber < decimal.Parse(value))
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
                else if (DateTime.TryParse(maxParam, out dateTime))
                {
                    try
                    {
                        if (dateTime < DateTime.Parse(value))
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
                    if (maxParam == value)
                    {
                        return false;
                    }
                    // The string comparison for the maximum: equal strings have already failed,
                    // and the value must sort before the bound under the default ordering.
                    List<String> list = new List<string> { maxParam, value};
                    var ordered = list.OrderBy(i => i).ToList();
                    if (ordered[0] == maxParam)
                    {
                        return false;
                    }
                }
            }

            // Reached only when the maximum check passed or was skipped.
            if (!String.IsNullOrWhiteSpace(minParam))
            {
                decimal minNumber;
                DateTime dateTime;

                // With Minimum "0" and Maximum "100", the value "50" passes both blocks, while
                // "-1" passes the maximum and fails here because 0 > -1.
                if (decimal.TryParse(minParam, out minNumber))
                {
                    try
                    {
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
                else if (DateTime.TryParse(minParam, out dateTime))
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
                    if (minParam == value)
                    {
                        return false;
                    }

                    // The string comparison for the minimum: equal strings have already failed,
                    // and the value must sort after the bound, the mirror of the maximum case.
                    List<String> list = new List<string> { minParam, value };
                    var ordered = list.OrderBy(i => i).ToList();

                    if (ordered[1] == minParam)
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
                new ValidatorParameter{ Name = "Minimum", Example= "(0)"},
                new ValidatorParameter{ Name = "Maximum", Example="(100)"}
            };
        }
    }
}
