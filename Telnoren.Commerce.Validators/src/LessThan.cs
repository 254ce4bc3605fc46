/*
 * Checks that a value does not exceed a configured maximum. The MaxValue parameter decides how the
 * two are compared: as decimals if it parses as a number, otherwise as dates, otherwise as plain
 * strings. The class is exported through MEF as an IValidator, and GetParameters reports MaxValue
 * as its only parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using System.ComponentModel.Composition;

namespace Telnoren.Commerce.Validators
{
    [Export(typeof(IValidator))]
    public class LessThan : IValidator
    {
        public string Name
        {
            get { return "LessThan"; }
        }

        public bool Validate(string value, List<ValidatorParameter> args)
        {

            // Only the first MaxValue parameter counts. A missing or blank bound skips every
            // check, and the value passes.
            string maxValueParam = args.Where(i => i.Name == "MaxValue").Select(i => i.Value).FirstOrDefault();

           
            if (!String.IsNullOrWhiteSpace(maxValueParam))
            {
                decimal maxNumber;
                DateTime dateTime;

                // Numbers are tried before dates. Equal numbers pass: MaxValue "100" with value
                // "100" is allowed, while "100.01" fails.
                if (decimal.TryParse(maxValueParam, out maxNumber))
                {
                    try
                    {
                        // An unparsable value throws here and is reported as invalid by the catch.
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
                else if (DateTime.TryParse(maxValueParam, out dateTime))
                {
                    try
                    {
                        // A value that parses as a date later than the bound fails, and an
                        // unparsable one fails through the catch.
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
                    if (maxValueParam == value)
                    {
                        return false;
                    }
                    // Here both are compared as strings. Equality has already failed, and the
                    // value must sort after the bound: MaxValue "m" with value "k" orders as
                    // ["k","m"], so ordered[0] is "k" and the value passes.
                    List<string> list = new List<string> { maxValueParam, value };
                    var ordered = list.OrderBy(i => i).ToList();
                    if (ordered[0] == maxValueParam)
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
                 new ValidatorParameter{ Name = "MaxValue", Example="(100)"}
            };
        }
    }
}
