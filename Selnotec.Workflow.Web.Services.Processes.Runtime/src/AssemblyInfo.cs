using System.Reflection;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Selnotec.Workflow.Web.Services.Processes.Runtime")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Selnotec")]
[assembly: AssemblyProduct("DalviVio")]
[assembly: AssemblyCopyright("Selnotec")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		
[assembly: AssemblyVersion("8.2.3")]
[assembly: AssemblyFileVersion("8.2.3")]
