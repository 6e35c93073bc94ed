using System;
using Selnotec.Workflow.Directories;

namespace Selnotec.Directories
{
    /// <summary>
    /// Represents a public static class to create the <see cref="IDirectoryDeletionRules"/> defined on the basis of the <see cref="AbstractDirectoryDeletionRules"/>
    /// required to manage different deletion rules and validations.
    /// </summary>
    public static class DirectoryDeletionRulesFactory
    {
        /// <summary>
        /// Abstract and Simple Deletion rule factory method to create an instance of <see cref="BaseDirectoryDeletionRules"/>
        /// required to manage deletion rules.
        /// </summary>
        /// <param name="myDirectoriesManager">Manager of Directories.</param>
        /// <returns>Returns an instance to manage the deletion rules.</returns>
        public static IDirectoryDeletionRules Create(DirectoriesManager myDirectoriesManager)
        {
            return new BaseDirectoryDeletionRules(myDirectoriesManager);
        }

        /// <summary>
        /// Create method to obtain the instance of deletion rules.
        /// </summary>
        /// <param name="myDirectoriesManager">Manager of Directories.</param>
        /// <param name="assemblyQualifiedName">Assembly qualified name of the deletion rules to load.</param>
        /// <returns>Returns an instance of <see cref="IDirectoryDeletionRules"/>.</returns>
        public static IDirectoryDeletionRules Create(DirectoriesManager myDirectoriesManager, string assemblyQualifiedName)
        {
            // Null or empty names fall back to BaseDirectoryDeletionRules, so callers can pass
            // configuration values that are not set.
            if (string.IsNullOrEmpty(assemblyQualifiedName))
            {
                return Create(myDirectoriesManager);
            }

            // An unknown or unloadable name yields null, and the interface check below then throws
            // a NullReferenceException instead of a TypeLoadException.
            Type deletionRulesType = Type.GetType(assemblyQualifiedName);

            // The lookup uses the simple interface name, so a same-named interface from another
            // namespace is accepted.
            if (deletionRulesType.GetInterface(typeof (IDirectoryDeletionRules).Name) == null)
            {
                throw new TypeLoadException($"Type indicated is not an implementation of {typeof(IDirectoryDeletionRules).FullName}.");
            }

            // Requiring a subclass of AbstractDirectoryDeletionRules rejects types that only
            // implement the interface.
            if (!deletionRulesType.IsSubclassOf(typeof (AbstractDirectoryDeletionRules)))
            {
                throw new TypeLoadException($"Class indicated does not inherit from {typeof(AbstractDirectoryDeletionRules).FullName}.");
            }

            // The type needs a public constructor taking a DirectoriesManager, or CreateInstance
            // throws MissingMethodException.
            return (IDirectoryDeletionRules) Activator.CreateInstance(deletionRulesType, myDirectoriesManager);
        }
    }
}
