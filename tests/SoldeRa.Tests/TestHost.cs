using System;
using System.IO;
using Microsoft.MediaCenter.Hosting;
using Microsoft.Win32;
using SoldeRa.Config;
using Xunit;

// The add-in keeps its paths in static fields, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldeRa.Tests
{
    /// <summary>
    /// Plays the installer's and the host's part: a registry of the test run's own, an install
    /// folder of each test's own, and a new stand-in host.
    /// </summary>
    public static class TestHost
    {
        static TestHost()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", newFolder());
        }

        public static string newFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "soldera-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A fresh install: the add-in's registry key holds only InstallDir (and the given
        /// RunOnce), pointing at a new folder that is returned.
        /// </summary>
        public static string install(string runonce = null)
        {
            string folder = newFolder();
            Registry.LocalMachine.DeleteSubKeyTree(AddInConfig.registry_path, false);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(AddInConfig.registry_path);
            key.SetValue("InstallDir", folder);
            if (runonce != null)
            {
                key.SetValue("RunOnce", runonce);
            }
            key.Flush();
            new AddInHost();
            return folder;
        }
    }
}
