<%@ Application Codebehind="Global.asax.cs" Inherits="Practice1_Web.MvcApplication" Language="C#" %>
