using System;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// A favourite that cannot be saved; Number names the reason (the portal shows the label of
    /// that number).
    /// </summary>
    [Serializable]
    public class FavoritesException : Exception
    {
        /// <summary>The process or view is already a favourite of the user.</summary>
        public const int AlreadyFavorite = 1;

        public FavoritesException(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
