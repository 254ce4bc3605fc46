/*
 * Carries one named parameter as plain strings: name, value and example.
 */
using System;

namespace Telnoren.Commerce.AddIn
{
    public class ValidatorParameter
    {
        public String Name { get; set; }

        public String Value { get; set; }

        public String Example { get; set; }
    }
}
