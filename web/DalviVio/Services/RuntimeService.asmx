<%@ WebService Language="C#" Class="Selnotec.Workflow.Web.Services.Processes.Runtime.RuntimeService, Selnotec.Workflow.Web.Services.Processes.Runtime" %>
