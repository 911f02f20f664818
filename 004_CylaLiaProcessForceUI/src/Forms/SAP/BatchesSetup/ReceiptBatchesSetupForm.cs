/*
 * Describes the batch entry form with form type "41" for receipt documents: which source documents
 * it accepts, its button and matrix UIDs, the batch number and quantity columns, and a user data
 * source for a form unique ID.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XML;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.DI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BatchesSetup
{
    class ReceiptBatchesSetupForm
    {
        private static Dictionary<SapBoDocuments, string> allowedFormTypes;
        /// <summary>
        /// The map is built on the first read and cached in the static field; later reads return
        /// that same instance, so entries a caller adds stay for the whole process.
        /// </summary>
        public static Dictionary<SapBoDocuments, string> AllowedFormTypes
        {
            get
            {
                if (allowedFormTypes == null)
                {
                    allowedFormTypes = new Dictionary<SapBoDocuments, string>();
                    // There are two entries: GoodsReceipt maps to "721" and GoodsReceiptPo maps to
                    // "143". A lookup with any other SapBoDocuments value finds no key.
                    allowedFormTypes.Add(SapBoDocuments.GoodsReceipt, "721");
                    allowedFormTypes.Add(SapBoDocuments.GoodsReceiptPo, "143");
                    return allowedFormTypes;
                }
                else
                    return allowedFormTypes;
            }
        }
        /// <summary>
        /// BatchesSetupForm declares the same form type, "41", and its matrix UIDs "35" and "3"
        /// match DocumentRows and Batches here.
        /// </summary>
        public const string FormTypeEx = "41";

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            internal class DocumentRows
            {
                public const string Matrix = "35";
            }
            internal class Batches
            {
                public const string Matrix = "3";
                internal class Columns
                {
                    public const string BatchNumber = "2";
                    public const string Quantity = "5";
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
