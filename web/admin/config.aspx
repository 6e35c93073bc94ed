<%@ Page Language="C#" AutoEventWireup="false" Inherits="Selnotec.Workflow.Web.UI.Configuration.PageController" %>
