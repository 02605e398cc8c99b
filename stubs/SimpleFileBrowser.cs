// Stand-in for the SimpleFileBrowser package: its load dialog asks for a path on the console.
using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files }

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = extensions;
            }
        }

        static Filter[] filters = new Filter[0];
        static string defaultFilter;
        static string[] excludedExtensions = new string[0];

        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            // showAllFilesFilter is ignored, whereas the package adds an all-files filter when it
            // is true; here a file passes only if one of the given filters lists its extension.
            FileBrowser.filters = filters;
        }

        public static void SetDefaultFilter(string defaultFilter)
        {
            FileBrowser.defaultFilter = defaultFilter;
        }

        public static void SetExcludedExtensions(params string[] excludedExtensions)
        {
            FileBrowser.excludedExtensions = excludedExtensions;
        }

        // Succeeds only for an existing file that the filters let through; an empty line cancels.
        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            Console.WriteLine($"{title} ({string.Join(" ", filters.Select(filter => filter.name))}, {defaultFilter} first): type a path to {loadButtonText}, or an empty line to cancel");
            string path = Console.ReadLine()?.Trim() ?? "";
            string extension = Path.GetExtension(path).ToLowerInvariant();
            Success = File.Exists(path) && !excludedExtensions.Contains(extension) && filters.Any(filter => filter.extensions.Contains(extension));
            Result = Success ? new[] { Path.GetFullPath(path) } : new string[0];
            yield break;
        }
    }
}
