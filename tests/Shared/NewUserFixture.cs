using System;
using System.IO;
using System.Linq;
using LanviRo.Model.Implementation;
using LanviRo.Model.Implementation.Properties;
using Ninject.Core;

namespace LanviRo.Tests
{
    /// <summary>
    /// A new user whose data, settings and media folders lie in a fresh temporary folder: the
    /// media folders named are made and given as the user's folders (which become the first
    /// library folders), and the program's settings name a new user. The fixtures that build the
    /// model over it derive from this.
    /// </summary>
    public abstract class NewUserFixture : TestHelpers
    {
        protected NewUserFixture(string name, params string[] mediaFolders)
        {
            Root = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            foreach (string folder in mediaFolders)
                Directory.CreateDirectory(Path.Combine(Root, folder));
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), string.Concat(mediaFolders.Select(folder =>
                "XDG_" + folder.ToUpperInvariant() + "_DIR=\"" + Path.Combine(Root, folder) + "\"\n")));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));

            Settings.Default.LoggedInUserId = Guid.NewGuid().ToString();
            Settings.Default.Save();
        }

        public string Root { get; private set; }

        public IKernel Kernel { get; protected set; }

        public DtModel Model { get; protected set; }

        /// <summary>
        /// A new empty folder below the fixture's root.
        /// </summary>
        public string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
