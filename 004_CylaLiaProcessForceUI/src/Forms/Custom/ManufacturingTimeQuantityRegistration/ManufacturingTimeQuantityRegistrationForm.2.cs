/*
 * Declares the nested name skeleton and static state for the time and quantity registration form.
 * The form loads from its XML for form type DORBEFEN_TQR under the Manufacturing and ProcessForce
 * licences.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.CFL;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration.Model;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration
{
    [LoadForm("UI/Forms/Custom/ManufacturingTimeQuantityRegistration/ManufacturingTimeQuantityForm.xml", new string[] { "DORBEFEN_TQR" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProcessForce)]
    public partial class ManufacturingTimeQuantityRegistrationForm : AbstractFormInitializer
    {
        // These nested classes are empty here and only group names for controls, the matrix
        // columns and choose-from-lists.
        public class Controls
        {
            public class TimeQuantityMatrix
            {
                public class Columns
                {
                  
                }
            }
            public class CFL { }

        }
        public class DataSources
        {
            public class UserDataSources { };
            public class DataTables { };
        }

        // Runs once, before the class is first used, and sets the static DocEntry, LineNum,
        // OperationCode and ResourceCode to zero or empty. These values are shared by every
        // instance of the form.
        static ManufacturingTimeQuantityRegistrationForm()
        {
            DocEntry = 0;
            LineNum = 0;
            OperationCode = "";
            ResourceCode = "";
            
        }
        public ManufacturingTimeQuantityRegistrationForm(Application application):base(application)
        {
        }
    }
}
