using System.IO;

namespace QuavoNia.Core.FileSystem {
  /// <summary>
  /// Describes a file as a folder plus a name. The default struct has null parts, and
  /// AbsoluteFilename throws for it.
  /// </summary>
  public struct FileDescriptor {
    public string Filename { get; private set; }
    public string PathName { get; private set; }

    public string AbsoluteFilename => Path.Combine(PathName, Filename);

    /// <summary>
    /// The folder is created on disk when the descriptor is built. PathName holds whatever
    /// EnsureFolderExists returns.
    /// </summary>
    public static FileDescriptor NewEnsureFolderExists(string pathName, string filename) => new FileDescriptor {Filename = filename, PathName = FolderFunctions.EnsureFolderExists(pathName)};
  }
}
