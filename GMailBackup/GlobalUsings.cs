/// <summary>
/// The name the older engine (BusinessAccessLayer.cs) gives the data source's event arguments (Events.OnMailReadEventArgs, ...):
/// the namespace GoogleMailDownloaderDataSource.Events (GMailBackupLib/GoogleMailDownloaderDataSource/Events/BackupEventArgs.cs and GMailDownloaderDataSource).
/// </summary>
global using Events = GoogleMailDownloaderDataSource.Events;
