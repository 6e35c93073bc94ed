using System;
using Selnotec.Workflow.Directories;

namespace Selnotec.Directories
{
    /// <summary>
    /// Represents a public static class to create the provider defined on the basis of the Abstract Directory Application.
    /// </summary>
    public static class DirectoryApplicationFactory
    {
        /// <summary>
        /// Abstract Directory Application Factory Method to create an instance of directory Application
        /// given the provider name, the connection string and its assembly to load.
        /// </summary>
        /// <param name="providerName">Provider name.</param>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="assemblyQualifiedName">Assembly qualified name of directory application to load.</param>
        public static IDirectoryApplication Create(string providerName, string connectionString, string assemblyQualifiedName)
        {
            // Type.GetType does not throw on an unknown name here; it returns null, so the next
            // line then fails with a NullReferenceException rather than a clear load error.
            var directoryApplicationType = Type.GetType(assemblyQualifiedName);

            // The interface is matched by simple name only, so any interface called
            // IDirectoryApplication in another namespace also passes this check.
            if (directoryApplicationType.GetInterface(typeof (IDirectoryApplication).Name) == null)
            {
                throw new TypeLoadException($"Type indicated is not an implementation of {typeof(IDirectoryApplication).FullName}.");
            }

            if (!directoryApplicationType.IsSubclassOf(typeof (AbstractDirectoryApplication)))
            {
                throw new TypeLoadException($"Class indicated does not inherit from {typeof(AbstractDirectoryApplication).FullName}.");
            }

            // The type needs a public constructor taking (string, string) in this order, or
            // CreateInstance throws MissingMethodException.
            return (IDirectoryApplication) Activator.CreateInstance(directoryApplicationType, providerName, connectionString);
        }
    }
}
