/*
 * Form models for signing in and registering, checked by data annotations during model binding;
 * the Display names are the labels that views and validation messages show.
 */
using System.ComponentModel.DataAnnotations;

namespace Telnoren.Web
{
    /// <summary>
    /// The sign-in form (Status/LogOn).
    /// </summary>
    public class LogOnModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        /// <summary>
        /// DataType.Password only selects a password editor when the form is rendered; it adds no
        /// validation.
        /// </summary>
        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// The registration form (Register/Index).
    /// </summary>
    public class RegisterModel
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [Display(Name = "Email address")]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }

        /// <summary>
        /// ConfirmPassword has no Required: a blank value still fails the Compare check whenever
        /// the required Password is filled in.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = "Confirm password")]
        [System.Web.Mvc.Compare("Password", ErrorMessage = "The password and confirmation password do not match.")]
        public string ConfirmPassword { get; set; }
    }
}
