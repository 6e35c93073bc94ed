// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5), which cannot be had here.
// It holds only the members the product calls. No licence can be validated with it: Validate
// always refuses by throwing System.ComponentModel.LicenseException, whatever serial number,
// search path or setting is given, so the product runs as unlicensed.
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DeployLX.Licensing.v5
{
	/// <summary>
	/// Licence provider named by the product's [LicenseProvider] attributes. It grants nothing.
	/// </summary>
	public class SecureLicenseManager : LicenseProvider
	{
		private const string RefusedMessage = "No licence can be validated: the DeployLX licensing library is not available on this system.";

		/// <summary>
		/// Always refuses: throws a LicenseException for the given type and instance.
		/// </summary>
		public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo requestInfo)
		{
			throw new LicenseException(type, instance, RefusedMessage);
		}

		/// <summary>
		/// Always refuses, as Validate does.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
				throw new LicenseException(type, instance, RefusedMessage);
			return null;
		}
	}

	/// <summary>
	/// What a validation request asks for: the serial numbers to try, where to look for licence
	/// files, and whether forms may be shown.
	/// </summary>
	public class LicenseValidationRequestInfo
	{
		private readonly StringCollection searchPaths = new StringCollection();

		public string[] SerialNumbers { get; set; }

		public bool DontShowForms { get; set; }

		public void AddSearchPath(string path)
		{
			searchPaths.Add(path);
		}
	}

	/// <summary>
	/// A validated licence. None is ever made here, since validation always refuses.
	/// </summary>
	public sealed class SecureLicense : IDisposable
	{
		private SecureLicense()
		{
		}

		public string Type { get; private set; }

		public string Edition { get; private set; }

		public string SerialNumber { get; private set; }

		public NameValueCollection Values { get; } = new NameValueCollection();

		public TimeMonitor GetTimeMonitor()
		{
			return null;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Time left on a licence.
	/// </summary>
	public sealed class TimeMonitor
	{
		private TimeMonitor()
		{
		}

		public TimeSpan TimeRemaining { get; private set; }

		public TimeLimit TimeLimit { get; private set; }
	}

	/// <summary>
	/// Time limit of a licence.
	/// </summary>
	public sealed class TimeLimit
	{
		private TimeLimit()
		{
		}

		public TimeLimitType TimeLimitType { get; private set; }

		public DateTime AbsoluteDate { get; private set; }
	}

	public enum TimeLimitType
	{
		DiscPerUpdate
	}
}
