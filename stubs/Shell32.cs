// Stand-in for the Shell32 COM interop's folder picker: BrowseForFolder lets the user pick a
// folder with Windows Forms' own FolderBrowserDialog and gives null when the user cancels or
// picks a node that has no path (Mono's virtual Desktop).
using System.Windows.Forms;

namespace Shell32
{
    public class ShellClass
    {
        public Folder BrowseForFolder(int Hwnd, string Title, int Options, object RootFolder)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = Title;
                if (dlg.ShowDialog() != DialogResult.OK || dlg.SelectedPath.Length == 0) return null;
                return new Folder2(dlg.SelectedPath);
            }
        }
    }

    public class Folder
    {
        public readonly FolderItem Self;

        public Folder(string path)
        {
            Self = new FolderItem(path);
        }
    }

    public class Folder2 : Folder
    {
        public Folder2(string path) : base(path) {}
    }

    public class FolderItem
    {
        public readonly string Path;

        public FolderItem(string path)
        {
            Path = path;
        }
    }
}
