// Replacement for the storage service's contract that the event API hands its folders to.
namespace com.garnonex.storage.service
{
    /// <summary>Gives the local folders that source and target files are kept in.</summary>
    public interface StorageDirectoryProvider
    {
        string getSourceDirectory();
        string getTargetDirectory();
    }
}
