namespace CertDaemon
{
    /// <summary>
    /// Static path settings; nothing assigns or reads these fields.
    /// </summary>
    public class Configuration
    {
        public static string Logfile_Path;
        public static string Datafile_Path;
        public static string HAProxy_Folder;
    
    }
}
