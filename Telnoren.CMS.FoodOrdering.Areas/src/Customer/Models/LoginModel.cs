/*
 * Holds a customer's username, password and login flags, and keeps one instance per web session
 * under the key "Customer_LoginModel" through the static Current property.
 */
namespace Telnoren.CMS.FoodOrdering.Areas.Customer.Models
{
    using System.ComponentModel.DataAnnotations;

    public class LoginModel
    {
        [Required]
        public string Username { get; set; }

        [Required]
        public string Password { get; set; }

        public bool IsAuthenticated { get; set; }

        public bool IsAdmin { get; set; }

        public static LoginModel Current
        {
            get
            {
                var model = (LoginModel)System.Web.HttpContext.Current.Session["Customer_LoginModel"];
                if (model == null)
                {
                    // A missing session entry yields a new instance with both flags false, which
                    // is not stored until Current is set.
                    model = new LoginModel();
                }
                return model;
            }
            set
            {
                System.Web.HttpContext.Current.Session["Customer_LoginModel"] = value;
            }
        }
    }
}
