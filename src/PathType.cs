/// <summary>
/// What a file-browser window's path names.
/// </summary>
public enum PathType { Unknown, File, Directory }
