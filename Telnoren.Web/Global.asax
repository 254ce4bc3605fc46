<%@ Application Codebehind="src/Global.asax.cs" Inherits="Telnoren.Web.MvcApplication" Language="C#" %>
