// Used by the add-on's start (004 src/Startup: ProcessForceUIInitializer reads SboModel.SboApp and
// SboModel.SboUser.UserCode): the client the add-on is attached to and the user logged on to it.
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.API.Models.BaseUIObjects
{
    /// <summary>
    /// The client the add-on is attached to and the user logged on to it.
    /// </summary>
    public static class SboModel
    {
        public static SAPbouiCOM.Application SboApp
        {
            get { return ConnectionHolder.Application; }
        }

        public static SboUser SboUser
        {
            get { return new SboUser(ConnectionHolder.Company.UserName); }
        }
    }

    /// <summary>
    /// A user of the company.
    /// </summary>
    public class SboUser
    {
        public SboUser(string userCode)
        {
            UserCode = userCode;
        }

        public string UserCode { get; private set; }
    }
}
