/*
 * Declares which licensed products this component belongs to, for a licensing base attribute that
 * reads the list through LicensedWithProducts. The static constructor builds one shared array of
 * eight product entries: four product lines, each listed once for a CLR1x and once for a CLR2x
 * registry path. Each entry carries a product code, a GUID, the server product type and the major
 * and minor version. Every instance returns the same array.
 */
using System;

namespace Infragistics.WebUI.Shared
{
	/// <summary>
	/// Attribute that can be applied on a class to enable licensing with the Ultra License Manager for Microsoft .NET.
	/// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class UltraLicenseAttribute : UltraLicenseAttributeBase
	{
        /// <summary>
        /// Built once in the static constructor and shared by every attribute instance.
        /// </summary>
        static readonly UltraProductInfoBase[] products;

        static UltraLicenseAttribute()
        {
            System.Version version = new System.Version( "6.3.20063.53" );
            byte major = (byte)version.Major;
            byte minor = (byte)version.Minor;
            // Two-digit suffix for the product codes: for version 6.3 this is 6*3+3-19 = 2,
            // formatted "02", so the codes become "9102", "9202", "9302" and "9402".
            string productVersion = ( major * 3 + minor - 19 ).ToString( "00" );

            // Each product line appears twice, with the same name and code but a different CLR
            // path and GUID.
            products =
            new UltraProductInfoBase[]
            {
              new UltraProductInfo( "NetAdvantage Enterprise", @"Infragistics\NetAdvantage\CLR1x",    "91" + productVersion, new System.Guid( "{59498524-BF64-427E-AD92-D00FEBB0BD9B}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage Enterprise", @"Infragistics\NetAdvantage\CLR2x",    "91" + productVersion, new System.Guid( "{B61E6CFB-CDE6-4E42-9164-0FBCBAA8A7A9}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for .Net Platform", @"Infragistics\NetAdvantage\Net\CLR1x", "92" + productVersion, new System.Guid( "{89F69E68-BB6E-443A-83B8-F156E92DE48E}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for .Net Platform", @"Infragistics\NetAdvantage\Net\CLR2x", "92" + productVersion, new System.Guid( "{FCF31B8B-A325-4C88-9D25-889697B7902C}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for .Net (Full)", @"Infragistics\NetAdvantage\Net\Full\CLR1x", "93" + productVersion, new System.Guid( "{5DCCC87E-2C89-4F10-941F-C8A793C9E39E}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for .Net (Full)", @"Infragistics\NetAdvantage\Net\Full\CLR2x", "93" + productVersion, new System.Guid( "{65FF9BF3-D092-44AE-8DF9-7538186926DD}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for ASP.NET", @"Infragistics\NetAdvantage\Net\Full\ASP.NET\CLR1x", "94" + productVersion, new System.Guid( "{98043980-9B21-402D-BC3C-BF30A86DEA31}" ), true, ProductType.Server, major, minor),
              new UltraProductInfo( "NetAdvantage for ASP.NET", @"Infragistics\NetAdvantage\Net\Full\ASP.NET\CLR2x", "94" + productVersion, new System.Guid( "{97A06D93-5B3B-47F6-9574-8E468CD26A79}" ), true, ProductType.Server, major, minor),            
            };
        }

        /// <summary>
        /// The component name passes unchanged to the base attribute.
        /// </summary>
        internal UltraLicenseAttribute( string componentName )
            : base( componentName )
		{
		}

        /// <summary>
        /// Returns the shared static array itself, not a copy.
        /// </summary>
        public override UltraProductInfoBase[] LicensedWithProducts
        {
            get { return products; }
        } 
	}	
}
