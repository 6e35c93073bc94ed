/*
 * Reads label strings from one .resx file per culture into a static dictionary shared by all
 * instances, and looks up a key in a given culture. A culture's file is read the first time a
 * label is requested for it. If that file does not exist, the en-US file is used instead, and if
 * that is missing too, the key itself is returned. A key missing from the loaded labels also comes
 * back unchanged. Instances hold only the settings that supply the resource folder path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Diagnostics;

using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
	internal class ResourceManager
	{
		private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.ResourceManager");
		private readonly string classInstanceId;
		private readonly DateTime classInstanceCreatedAt;

		private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
		{
			return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
		}

		private const string DefaultCulture = "en-US";

		/// <summary>
		/// Culture name to a map from resource name to text. Cultures are added once and never
		/// removed or changed.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, string>> Resources = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// Static lock guarding the static dictionary, so no two instances load at the same time;
		/// a second Add of the same culture would throw.
		/// </summary>
		private static readonly object locker = new object();

		private readonly Settings settings;

		public ResourceManager(Settings settings)
		{
			classInstanceId = Guid.NewGuid().ToString("N");
			classInstanceCreatedAt = DateTime.Now;
			var trace = GetTrace(
				methodName: "ResourceManager",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("settings", settings) }
			);
			trace.TraceEnter();

			if (settings == null)
			{
				var ex = new ArgumentNullException("settings");
				trace.TraceThrow(ex);
				throw ex;
			}
			this.settings = settings;

			trace.TraceReturn();
		}

		/// <summary>
		/// A culture with no file is never added to Resources, so every request for it checks the
		/// file again and then uses the default. For example, "de-DE" with no file makes
		/// TryLoadCultureResources("de-DE") false, then TryLoadCultureResources("en-US") loads or
		/// finds en-US, and currentCulture becomes en-US.
		/// </summary>
		public string GetLabel(string culture, string key)
		{
			var trace = GetTrace(
				methodName: "GetLabel",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("culture", culture), new KeyValuePair<string, object>("key", key) }
			);
			trace.TraceEnter();

			if (culture == null)
			{
				var ex = new ArgumentNullException("culture");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (key == null)
			{
				var ex = new ArgumentNullException("key");
				trace.TraceThrow(ex);
				throw ex;
			}

			var currentCulture = culture;
			Dictionary<string, string> cultureResources;
			lock (locker)
			{
				// Checking and loading happen together under the lock, so a culture is read and
				// added only once.
				if (!Resources.ContainsKey(culture))
				{
					if (!TryLoadCultureResources(culture))
					{
						if (!TryLoadCultureResources(DefaultCulture))
						{
							// Returning from inside the lock statement still releases the lock.
							trace.TraceReturnValue(key);
							return key;
						}
						else
						{
							currentCulture = DefaultCulture;
						}
					}
				}
				cultureResources = Resources[currentCulture];
			}

			trace.TraceInformation("currentCulture: " + currentCulture);
			// Only the culture's own dictionary, never modified once added, is read outside the lock.
			var result = cultureResources.ContainsKey(key) ? cultureResources[key] : key;
			trace.TraceReturnValue(result);
			return result;
		}

		private string GetResourceFilePath(string culture)
		{
			var trace = GetTrace(
				methodName: "GetResourceFilePath",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("culture", culture) }
			);
			trace.TraceEnter();

			switch (culture)
			{
				// The default culture maps to the file without a culture suffix, e.g.
				// "<path>\Selnotec.Workflow.Engine.resx"; "fr-FR" gives
				// "<path>\Selnotec.Workflow.Engine.fr-FR.resx".
				case DefaultCulture:
					var defaultPath = settings.ApplicationGlobalResourcesPath + @"\Selnotec.Workflow.Engine.resx";
					trace.TraceReturnValue(defaultPath);
					return defaultPath;

				default:
					// A null culture never matches the constant case, so it reaches default, and
					// the null check belongs there.
					if (culture == null)
					{
						var ex = new ArgumentNullException("culture");
						trace.TraceThrow(ex);
						throw ex;
					}
					// Culture "fr-FR" gives the path plus "\Selnotec.Workflow.Engine.fr-FR.resx".
					var path = settings.ApplicationGlobalResourcesPath + @"\Selnotec.Workflow.Engine." + culture + ".resx";
					trace.TraceReturnValue(path);
					return path;
			}
		}

		/// <summary>
		/// Callers hold locker, since this reads and adds to the static dictionary. A culture that
		/// is already loaded returns true without touching the file.
		/// </summary>
		private bool TryLoadCultureResources(string culture)
		{
			var trace = GetTrace(
				methodName: "TryLoadCultureResources",
				parameters: new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("culture", culture) }
			);
			trace.TraceEnter();

			if (culture == null)
			{
				var ex = new ArgumentNullException("culture");
				trace.TraceThrow(ex);
				throw ex;
			}

			if (Resources.ContainsKey(culture))
			{
				trace.TraceInformation("Culture labels already exist");
				trace.TraceReturnValue(true);
				return true;
			}

			var path = GetResourceFilePath(culture);
			if (!File.Exists(path))
			{
				trace.TraceInformation("No resource file found for " + culture);
				trace.TraceReturnValue(false);
				return false;
			}
			var resourceReader = new ResXResourceReader(path);
			var enumerator = resourceReader.GetEnumerator();
			var values = new Dictionary<string, string>();
			// Null keys are skipped, and for a repeated key the first value wins. The (string)
			// casts throw InvalidCastException for any resource whose key or value is not a
			// string.
			while (enumerator.MoveNext())
			{
				if (enumerator.Key != null && !values.ContainsKey((string)enumerator.Key))
				{
					values.Add((string)enumerator.Key, (string)enumerator.Value);
				}
			}
			Resources.Add(culture, values);

			trace.TraceInformation(string.Format("{0} has {1} labels loaded", culture, values.Count));

			trace.TraceReturnValue(true);
			return true;
		}
	}
}
