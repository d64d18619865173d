<%@ Application Codebehind="Global.asax.cs" Inherits="ZonosApp.Global" Language="C#" %>
