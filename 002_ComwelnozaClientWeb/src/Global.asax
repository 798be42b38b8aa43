<%@ Application Inherits="Com._welnoza.ClientWeb.MvcApplication" Language="C#" %>
