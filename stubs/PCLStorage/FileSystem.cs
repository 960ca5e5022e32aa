// Replacement for PCLStorage (not served here): the app's local storage as a real folder. It is the user's
// local data folder, or the folder named by the setting PCLSTORAGE_LOCALSTORAGE (tests set LocalStoragePath).
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// A folder with the name asked for gives NotFound here, unlike PCLStorage, which also has and
    /// reports FolderExists.
    /// </summary>
    public enum ExistenceCheckResult { NotFound, FileExists }
    public enum CreationCollisionOption { ReplaceExisting }

    public interface IFile
    {
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
        Task DeleteAsync();
    }

    public interface IFolder
    {
        string Path { get; }
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public class FileSystem : IFileSystem
    {
        public static IFileSystem Current { get; } = new FileSystem();

        public static string LocalStoragePath { get; set; } = Environment.GetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenneNix");

        public IFolder LocalStorage => new Folder(Directory.CreateDirectory(LocalStoragePath).FullName);
    }

    class Folder : IFolder
    {
        public Folder(string path) => Path = path;
        public string Path { get; }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            return Task.FromResult(File.Exists(System.IO.Path.Combine(Path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        /// <summary>
        /// The option is ignored and the file is always emptied, as ReplaceExisting does in
        /// PCLStorage; the other collision options are absent from this stub.
        /// </summary>
        public async Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var file = new LocalFile(System.IO.Path.Combine(Path, desiredName));
            await file.WriteAllTextAsync("");
            return file;
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) => Path = path;
        public string Path { get; }
        public Task<string> ReadAllTextAsync() => File.ReadAllTextAsync(Path);
        public Task WriteAllTextAsync(string contents) => File.WriteAllTextAsync(Path, contents);
        public Task DeleteAsync() { File.Delete(Path); return Task.CompletedTask; }
    }
}
