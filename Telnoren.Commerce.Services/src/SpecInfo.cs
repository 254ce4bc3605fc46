/*
 * One name/value pair of a product specification; Product holds an array of these in its
 * Specification property.
 */
namespace Telnoren.Commerce.Services
{
    public class SpecInfo
    {
        private string name;
        /// <summary>
        /// Specification Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string value;
        /// <summary>
        /// Specification Value
        /// </summary>
        public string Value
        {
            get { return value; }
            // this.value names the field, because the bare value is the setter's parameter.
            set { this.value = value; }
        }
    }
}
