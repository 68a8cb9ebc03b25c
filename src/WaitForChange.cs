/*
 * Waits until one of the files named on the command line is changed, created or deleted, then ends
 * the process with an exit code that identifies the file and the event. Each argument gets its own
 * watcher on its directory, filtered to its file name. Each of the three events gets a handler
 * object holding its own id.
 */
using System;
using System.IO;

namespace WaitForChange
{
    class WaitForChange
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: WaitForChange.exe <file> ...");
                Console.WriteLine("this program blocks until one of the specified files change.");
                return;
            }

            // Ids rise by one per handler, so the first file's changed, created and deleted
            // handlers exit with 1, 2 and 3, the second file's with 4, 5 and 6.
            int id = 1;

            // Create a new FileSystemWatcher and set its properties.
            foreach (string arg in args)
            {
                string dir = Path.GetDirectoryName(arg);
                // A bare name such as "a.txt" gives an empty directory, so the current directory
                // is watched instead.
                if (dir.Equals(string.Empty))
                {
                    dir = ".";
                }
                FileSystemWatcher watcher = new FileSystemWatcher();
                watcher.Path = dir;
                watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                watcher.Filter = Path.GetFileName(arg);

                watcher.Changed += new FileSystemEventHandler(new Watcher(id++).OnChanged);
                watcher.Created += new FileSystemEventHandler(new Watcher(id++).OnChanged);
                watcher.Deleted += new FileSystemEventHandler(new Watcher(id++).OnChanged);

                watcher.EnableRaisingEvents = true;

            }
            // Keeps the process alive while watcher events arrive on other threads. Console input
            // ends the wait with exit code 0.
            Console.Read();
            Environment.Exit(0);
        }

        private class Watcher
        {
            private readonly int id;
            public Watcher(int id)
            {
                this.id = id;
            }

            // Define the event handlers.
            public void OnChanged(object sender, FileSystemEventArgs e)
            {
                // Specify what is done when a file is changed, created, or deleted.
                Environment.Exit(id);
            }
        }
    }
}
