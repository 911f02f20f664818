/*
 * Gathers item UIDs and a data source name for a form with form type "41": an origin label and
 * combo, a documents matrix, and a created-batches matrix with its column UIDs.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XML;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.Core.DI.Database.Queries;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BatchesSetup
{
    class BatchesSetupForm
    {
        public const string FormTypeEx = "41";
        
        internal class Controls
        {
            public const string OriginLabel = "OgnLbl";
            public const string OriginCombobox = "OgnCbx";

            public class DocumentsMatrix
            {
                public const string Uid = "35";
            }
            public class CreatedBatchesMatrix
            {
                public const string Uid = "3";
                /// <summary>
                /// The column names with the U_ prefix follow the SAP Business One convention for
                /// user-defined fields, while the others are plain numeric UIDs.
                /// </summary>
                public class Columns
                    {
                        public const string DistNumber = "2";
                        public const string Status = "9";
                        public const string QCStatus="U_QCStatus";
                        public const string RevisionCode="U_Revision";
                        public const string RevisionDescription="U_RevisionDesc";
                    }
            }
        }

        internal class DataSources
        {
            public const string Origin = "OrgDs";
        }
    }
}
