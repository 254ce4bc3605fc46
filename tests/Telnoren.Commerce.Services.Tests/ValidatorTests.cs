/*
 * Looks up the validators the way the shop does, by Name among the IValidator instances
 * ObjectContainer creates, and checks how each treats blank values, patterns and bounds. Range
 * cases cover numbers, dates and text, and a bound left blank.
 */
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;
using Xunit;

namespace Telnoren.Commerce.Services.Tests
{
    /// <summary>
    /// The validators as the shop finds them: MEF exports of IValidator, looked up by Name.
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// The Single call fails unless exactly one validator has the name. The args are read as
        /// name/value pairs, so they must come in even numbers.
        /// </summary>
        private static bool Validate(string name, string value, params string[] args)
        {
            var validator = ObjectContainer.CreateInstances<IValidator>().Single(i => i.Name == name);
            var parameters = new List<ValidatorParameter>();
            for (var i = 0; i < args.Length; i += 2)
            {
                // Each even index holds a parameter's name and the following index its value. For
                // example, ("Minimum", "0", "Maximum", "100") gives two parameters.
                parameters.Add(new ValidatorParameter { Name = args[i], Value = args[i + 1] });
            }
            return validator.Validate(value, parameters);
        }

        [Fact]
        public void Required_refuses_a_blank_value()
        {
            // A value of only a space counts as blank.
            Assert.False(Validate("Required", " "));
        }

        [Fact]
        public void Regex_matches_an_unanchored_pattern_in_part_of_the_value()
        {
            // "\d+" matches "12" inside "ab12", so the pattern does not have to match the whole
            // value.
            Assert.True(Validate("Regex", "ab12", "Pattern", @"\d+"));
        }

        [Theory]
        // numbers: both bounds inclusive; a value that is not a number fails
        [InlineData("0", "100", "100", true)]
        [InlineData("0", "100", "100.5", false)]
        [InlineData("0", "100", "-1", false)]
        [InlineData("0", "100", "ten", false)]
        // dates
        [InlineData("2020-01-01", "2020-12-31", "2021-01-01", false)]
        // text: both bounds exclusive
        [InlineData("b", "y", "y", false)]
        [InlineData("b", "y", "a", false)]
        // a blank bound is not checked
        [InlineData("", "", "anything", true)]
        public void Range_checks_each_bound_given(string minimum, string maximum, string value, bool valid)
        {
            Assert.Equal(valid, Validate("Range", value, "Minimum", minimum, "Maximum", maximum));
        }

        [Theory]
        [InlineData("GreaterThan", "MinValue", "10", "9", false)]
        [InlineData("GreaterThan", "MinValue", "m", "m", false)]
        [InlineData("LessThan", "MaxValue", "10", "10", true)]
        [InlineData("LessThan", "MaxValue", "2020-06-01", "2020-06-02", false)]
        public void GreaterThan_and_LessThan_compare_with_their_bound(string name, string parameter, string bound, string value, bool valid)
        {
            Assert.Equal(valid, Validate(name, value, parameter, bound));
        }
    }
}
