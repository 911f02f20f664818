// Stand-in for the ERP client's UI API (SAPbouiCOM): the entry object an add-on connects through.
// There is no running client: Connect attaches the in-process stand-in client.
using System;

namespace SAPbouiCOM
{
    public partial class SboGuiApi
    {
        private Application application;

        /// <summary>Attaches to the stand-in client; the connection string is what the client passes on the command line.</summary>
        public void Connect(string connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException(nameof(connectionString));
            application = Client.Attach(connectionString);
            // An add-on that connects (again) sets its handlers up anew: a right-click menu still open is closed first.
            UserActions.CloseMenu(application);
        }

        public Application GetApplication(int applicationId = -1)
        {
            if (application == null)
                throw new InvalidOperationException("Not connected to the client: call Connect first.");
            return application;
        }
    }
}
