<%@ Page Language="C#" AutoEventWireup="true" Inherits="Selnotec.Web.UI.Charting.ChartService" %>
