<%@ Page Language="C#" AutoEventWireup="false" Inherits="Selnotec.Workflow.Web.UI.Administration.PageController" %>
