/*
 * Prepares the time and quantity registration form for one resource line of a manufacturing order.
 * Static fields hold the order's DocEntry, line number, operation and resource; InitializeForm
 * writes them into the form's data sources, looks up the order's DocNum and then resets them. With
 * a DocEntry of 0 the form opens without this context.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Wrappers;
using CylaLia.ProcessForce.API.AddOnPrivilegeId;
using CylaLia.ProcessForce.API.AdministrationObject;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BaseDocuments;
using CylaLia.ProcessForce.API.Documents.TimeQuantityRegistration;
using CylaLia.ProcessForce.API.ERPInterface;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Exceptions.CompleteTimeQuantityRegistrationException;
using CylaLia.ProcessForce.API.Exceptions.ReceiveProductionAcceptedDocumentsException;
using CylaLia.ProcessForce.API.Exceptions.UDFException;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Classes;
using SAPbouiCOM;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Documents.ProductionDocuments;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration
{
    [LoadForm("DORBEFEN_QtyReg",
              "UI/Forms/Custom/ManufacturingTimeQuantityRegistration/ManufacturingTimeQuantityForm.xml",
              new[] { "DORBEFEN_TQR" }, RequiredLicenceType.Production | RequiredLicenceType.MDGeneralData | RequiredLicenceType.TimeRegistration, RequiredLicenceType.TimeRegistration)]
    public partial class ManufacturingTimeQuantityRegistrationForm : AbstractFormInitializer
    {
        // Zero means no order context, and InitializeForm then leaves the data sources as loaded.
        public static int DocEntry = 0;
        public static int LineNum = 0;
		public static string OperationCode = "";
		public static string ResourceCode = "";
		
        public ManufacturingTimeQuantityRegistrationForm(Application application) : base(application)
        {
        }

        /// <summary>
        /// Opened from a manufacturing order's resource line (the order's context menu sets the static context first):
        /// the registration is for that order, operation and resource line. The context is cleared for the next opening.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            if (DocEntry == 0)
                return;
            try
            {
                // Links row 0 of the registration header to the order through its DocEntry.
                form.DataSources.DBDataSources.Item("@DORBEFEN_OTQY").SetValue("U_BaseEntry", 0, DocEntry.ToString());
                var userDataSources = form.DataSources.UserDataSources;
                // Reads the order's DocNum from @DORBEFEN_OMOR for this DocEntry and shows it as
                // text.
                userDataSources.Item("DocNum").Value = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", DocEntry).ToString();
                userDataSources.Item("OprCode").Value = OperationCode;
                userDataSources.Item("RscCode").Value = ResourceCode;
                userDataSources.Item("RscLineNum").Value = LineNum.ToString();
            }
            finally
            {
                // Resets the context in finally, so a failed lookup does not carry it into the
                // next opening.
                DocEntry = 0;
                LineNum = 0;
                OperationCode = "";
                ResourceCode = "";
            }
        }

		public class Controls
		{
			public class TimeQuantityMatrix 
			{
				public class Columns 
				{
				}
			}

			public class CFL 
			{

			}
		}

		public class DataSources 
		{
			public class UserDataSources
			{

			}
			public class DataTables 
			{

			}
		}

        // Sets the same defaults as the field initializers.
        static ManufacturingTimeQuantityRegistrationForm()
        {
            DocEntry = 0;
            LineNum = 0;
            OperationCode = "";
            ResourceCode = "";

        }
    }
}
