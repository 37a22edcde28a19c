<%@ Application Inherits="NorreLia.Net.WebApiApplication" Language="C#" %>
