using System;
using System.IO;

namespace Wi.Cmd
{
    /// <summary>
    /// Folder command: backup copies the source folder's files, its sub-folders included, into the
    /// destination, overwriting. Upload and monitor answer Oops: no client call sends files.
    /// </summary>
    public class Files : BaseCmd, ICmd
    {
        internal override void _run(dynamic request)
        {
            if (request.action.ToString() != "backup")
            {
                Util.Oops();
                return;
            }

            string source = request.source.ToString();
            string destination = request.destination.ToString();
            if (!Directory.Exists(source))
            {
                Console.WriteLine("Folder {0} not found.", source);
                return;
            }

            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(destination, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
                Console.WriteLine("{0} copied to {1}", file, target);
            }
        }
    }
}
