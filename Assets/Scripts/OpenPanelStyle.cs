/// <summary>
/// An enum with two values, File and Folder, that picks an open panel's style.
/// </summary>
public enum OpenPanelStyle { File, Folder, }
