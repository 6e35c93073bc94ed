/*
 * Decides whether an input URL or folder is permitted by a comma-separated allow list, and derives
 * paging values (page number, size and zero-based start index) either from a dynamic payload or,
 * for batches, from the configured batch size.
 */
using System;
using System.Linq;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// An empty list denies everything and "*" allows everything; otherwise an exact
        /// case-insensitive match is tried before wildcard prefixes.
        /// </summary>
        private static bool IsInputHttpUrlOrFolderAllowed(string value, string allowedHttpUrlOrFolderList) {
            if (string.IsNullOrEmpty(allowedHttpUrlOrFolderList)) {
                return false;
            }

            if (allowedHttpUrlOrFolderList.Equals("*")) {
                return true;
            }

            var allowedList = allowedHttpUrlOrFolderList.Split(',').ToList();
            bool isEqual = allowedList.Contains(value, StringComparer.OrdinalIgnoreCase);

            if (isEqual) {
                return true;
            }

            // Wildcard prefixes are compared against the normalized form: an absolute file URI
            // becomes its local path, other absolute URIs their AbsoluteUri, and anything else
            // stays as given.
            string normalizedValue = NormalizeHttpUrlOrFolder(value);

            foreach (var item in allowedList) {
                if (item.Contains("*")) {
                    string patternRoot = item.Substring(0, item.IndexOf("*", StringComparison.Ordinal));
                    if (normalizedValue.StartsWith(patternRoot, StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                }
            }
            return false;
        }

        private static string NormalizeHttpUrlOrFolder(string value) {
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri)) {
                return uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
            }
            return value;
        }

        private void GetPageInfo(dynamic payload, out int number, out int size, out int startIndex, bool isBatch)
        {
            // Batch mode ignores the payload and reads one page of maxBatchSize starting at index
            // 0.
            if (isBatch == true)
            {
                size = this.maxBatchSize;
                number = 1;
                startIndex = (number - 1) * size;
            }
            else
            {
                this.GetPageInfo(payload, out number, out size, out startIndex);
            }
        }
        private void GetPageInfo(dynamic payload, out int number, out int size, out int startIndex)
        {
            // Missing page fields fall back to the configured defaults.
            number = (HasProperty(payload.args, "page.number") == true) ? (int)payload.args.page.number : this.defaultPageNumber;
            size = (HasProperty(payload.args, "page.size") == true) ? (int)payload.args.page.size : this.defaultPageSize;

            if (number < 0)
                throw new ArgumentException("The page number must be equal or greater than 0.");
            if (size < 0)
                throw new ArgumentException("The page size must be equal or greater than 0.");
            if (size > this.maxPageSize)
                throw new ArgumentException("The page size maximum value is " + this.maxPageSize + ".");
            // Pages are one-based here: number 3 with size 20 gives startIndex 40.
            startIndex = (number - 1) * size;
        }
    }

}
