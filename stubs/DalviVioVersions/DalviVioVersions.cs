// Stand-in for the vendor's version-list web service proxy (DalviVioVersions) that the product
// information page (ProductConfigPages) calls. The vendor's service cannot be had here, so this
// holds only the members the page calls, and the call fails with a message that says so.
using System;
using System.Web.Services.Protocols;
using System.Xml;

namespace Selnotec.Workflow.Web.UI.Configuration.VersionsListService
{
	/// <summary>
	/// Proxy of the service at Url that lists the latest versions of the product's assemblies.
	/// </summary>
	[System.Web.Services.WebServiceBinding(Name = "DalviVioVersionsSoap")]
	public class DalviVioVersions : SoapHttpClientProtocol
	{
		public XmlNode GetAssembliesVersionList()
		{
			throw new NotSupportedException("The version list service at " + this.Url + " cannot be reached: it is not available on this system.");
		}
	}
}
