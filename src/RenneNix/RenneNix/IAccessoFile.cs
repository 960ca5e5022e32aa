/*
 * Declares a single member that maps a file name to a local file path string.
 */
namespace RenneNix {
    public interface IAccessoFile {
        string GetLocalFilePath(string filename);
    }
}
