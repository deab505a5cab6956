/// <summary>
/// The name the older engine (src/BusinessAccessLayer.cs) gives the data source's event arguments (Events.OnMailReadEventArgs, ...):
/// the namespace GoogleMailDownloaderDataSource.Events (GMailBackupLib/src/GMailBackupLib.cs and 004).
/// </summary>
global using Events = GoogleMailDownloaderDataSource.Events;
