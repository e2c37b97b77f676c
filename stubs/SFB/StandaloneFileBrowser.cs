// Stand-in for the native folder dialog: the question is asked on the console, the typed folder is
// the answer and an empty line cancels.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            Console.Write(title + " : ");
            string folder = Console.ReadLine();
            return string.IsNullOrEmpty(folder) ? new string[0] : new[] { folder };
        }
    }
}
