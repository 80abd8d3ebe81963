<%@ Application Inherits="JALVINO.WMS.WebApi.WebApiApplication" Language="C#" %>
