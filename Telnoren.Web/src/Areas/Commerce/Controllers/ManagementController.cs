/*
 * Gives the commerce controllers derived from it an Actor: the IAdministrator resolved from the
 * context container and named after the signed-in user.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using Telnoren;
using Telnoren.IoC;
using Telnoren.Commerce;
using Telnoren.Globalization;
using Telnoren.Connect;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class ManagementController:ControllerBase
    {
        IAdministrator _Actor;
        protected IAdministrator Actor
        {
            get
            {
                // Resolved on first read and cached in _Actor for the rest of this controller
                // instance; when the request's user is missing or not authenticated, the first
                // read throws UnauthorizedAccessException instead.
                if (_Actor == null)
                {
                    if (User != null && User.Identity.IsAuthenticated)
                    {
                        _Actor = ContextContainer.Current.Resolve<IAdministrator>();
                        _Actor.UserName = User.Identity.Name;
                    }

                    else
                    {
                        throw new UnauthorizedAccessException();
                    }

                }
                return _Actor;
            }
        }

    }
}
