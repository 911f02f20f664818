/*
 * Plain data holder for the server, database and login settings used to connect; it has no
 * behaviour.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public class Credentials
    {
        public string Server { get; set; }

        public string SLDAddress { get; set; }

        public int DBServerType { get; set; }

        public string Databasename { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
