/*
 * Declares the ClientCart model class, which has no members.
 */
using System.ComponentModel.DataAnnotations;
using Telnoren.Commerce;
using Telnoren.Commerce.CustomFields.Client;
using Telnoren.Globalization;
using Telnoren.IoC;

namespace Telnoren.Web.Models
{
    public class ClientCart
    {
    }
}
