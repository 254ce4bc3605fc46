/*
 * Creates the customer model for binding from a container instance, and attaches a country that
 * carries only the posted Country.CountryCode when one is given.
 */
namespace Telnoren.Web.Areas.Commerce.Binders
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Telnoren.Commerce;

    public class CustomerBinder : EntityBinder
    {
        /// <summary>
        /// Names Country, which CreateModel fills by hand from Country.CountryCode.
        /// </summary>
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] 
                {
                    "Country"
                };
            }
        }

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            var customer = Telnoren.IoC.ObjectContainer.CreateInstance<ICustomer>();
            var formData = controllerContext.HttpContext.Request.Form;
            var countryCode = formData["Country.CountryCode"];
            // A blank or whitespace code, such as "  ", attaches no country.
            if (!string.IsNullOrWhiteSpace(countryCode))
            {
                var country = Telnoren.IoC.ObjectContainer.CreateInstance<ICountry>();
                country.CountryCode = countryCode;
                customer.Country = country;
            }

            return customer;
        }
    }
}
