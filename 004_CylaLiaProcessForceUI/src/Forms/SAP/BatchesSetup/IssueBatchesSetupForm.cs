/*
 * Describes the batch selection form with form type "42" for issue documents: which source
 * document kinds it accepts, the UIDs of its buttons, both matrices and the batch columns, and a
 * user data source for a form unique ID.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XML;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BatchesSetup
{
    class IssueBatchesSetupForm
    {
        /// <summary>
        /// Backing field for the lazily built map; it stays null until the property is first read.
        /// </summary>
        private static Dictionary<SapBoDocuments, string> allowedFormTypes;
        public static Dictionary<SapBoDocuments, string> AllowedFormTypes
        {
            get
            {
                // The map is built on the first read and cached in the static field, so every
                // later read returns the same instance, and any change a caller makes is seen by
                // all callers.
                if (allowedFormTypes == null)
                {
                    allowedFormTypes = new Dictionary<SapBoDocuments, string>();
                    // GoodsIssue is the only entry, and it maps to the form type string "720".
                    allowedFormTypes.Add(SapBoDocuments.GoodsIssue, "720");
                    return allowedFormTypes;
                }
                else
                    return allowedFormTypes;
            }
        }
        
        public const string FormTypeEx = "42";
        
        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            internal class DocumentRows
            {
                public const string Matrix = "3";
            }
            internal class Batches
            {
                public const string Matrix = "4";
                internal class Columns
                {
                    public const string BatchNumber = "0";
                    public const string AvailableQuantity = "3";
                    public const string WarehouseQuantity = "21";
                }

            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
                public const string FormUniqueId = "FormUid";
            }

        }

    }
}
