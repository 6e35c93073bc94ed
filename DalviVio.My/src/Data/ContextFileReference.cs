using System;

namespace DalviVio.My.Data
{
    /// <summary>
    /// The value of a FILE parameter: where the file lies and what it is.
    /// </summary>
    public class ContextFileReference
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ContentType { get; set; }

        public double Size { get; set; }

        public string Path { get; set; }

        public string OriginalPath { get; set; }

        public DateTime DateLastModified { get; set; }
    }
}
