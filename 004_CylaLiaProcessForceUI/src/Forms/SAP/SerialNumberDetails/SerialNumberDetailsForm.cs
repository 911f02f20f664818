/*
 * Names the serial number details form (type "65051"), its OK, Cancel and status controls, and the
 * serial matrix "43" with two U_ revision columns. Like GoodsReceiptPoForm, it keeps a static
 * dictionary of QcData that every caller in the process shares.
 */
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails
{
    class SerialNumberDetailsForm
    {
        public const string FormTypeEx = "65051";

        /// <summary>
        /// This is a separate dictionary from GoodsReceiptPoForm.QualityControlData. Entries placed
        /// in one are not seen through the other.
        /// </summary>
        public static Dictionary<string, QcData> QualityControlData = new Dictionary<string, QcData>();
        public SerialNumberDetailsForm()
        {
        }

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";
            public const string Status = "46";
            public Controls()
            {
            }

            internal class SerialMatrix
            {
                public const string Uid = "43";

                public SerialMatrix()
                {

                }

                internal class Columns
                {
                    public const string RevisionCode = "U_Revision";
                    public const string RevisionDescription = "U_RevisionDesc";

                    public Columns()
                    {

                    }
                }
            }
        }
    }
}
