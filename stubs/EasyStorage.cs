// A small replacement for the EasyStorage save library: each container is a folder and each
// file a file under RootFolder, a folder of the user's.
using System;
using System.IO;
using System.Threading.Tasks;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        void Save(string containerName, string fileName, FileAction saveAction);
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
        void Load(string containerName, string fileName, FileAction loadAction);
        bool FileExists(string containerName, string fileName);
    }

    public class SharedSaveDevice : IAsyncSaveDevice
    {
        /// <summary>Where the containers are kept. A test may point it at a temporary folder.</summary>
        public static string RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Meep_2");

        public bool IsReady { get; private set; }

        /// <summary>Chooses the storage: from here on the device is ready.</summary>
        public void PromptForDevice()
        {
            Directory.CreateDirectory(RootFolder);
            IsReady = true;
        }

        string PathOf(string containerName, string fileName)
        {
            return Path.Combine(RootFolder, containerName, fileName);
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.Combine(RootFolder, containerName));
            using (Stream stream = File.Create(PathOf(containerName, fileName)))
                saveAction(stream);
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            Task.Run(() => Save(containerName, fileName, saveAction));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (Stream stream = File.OpenRead(PathOf(containerName, fileName)))
                loadAction(stream);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }
    }
}
