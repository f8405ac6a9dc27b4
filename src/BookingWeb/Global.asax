<%@ Application Codebehind="Global.asax.cs" Inherits="BookingWeb.MvcApplication" Language="C#" %>
