<%@ Application Inherits="Transportation_System.MvcApplication" Language="C#" %>
