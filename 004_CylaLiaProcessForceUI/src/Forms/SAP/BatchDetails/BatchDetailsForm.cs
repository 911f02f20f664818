/*
 * Adds one translated entry to the button combo "act_bcb" on a form and aligns that combo beside
 * item "51". The nested classes hold only item UID constants, and InitForm uses the same values as
 * string literals.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BatchDetails
{
    [PostSharp.Patterns.Diagnostics.Log]
    class BatchDetailsForm
    {
        /// <summary>
        /// Form XML path and form type string, kept as constants for callers.
        /// </summary>
        public const string XML_File = @"UI\Forms\SAP\BatchDetails\DORBEFEN_BatchDetails.xml";
        public const string FoprmTypeEx = "65053";
        
        public class Controls
        {
            /// <summary>
            /// These two values equal the literals "DORBEFEN_OPEN" and "act_bcb" in InitForm, so
            /// changing one here without changing the literal there leaves them out of step.
            /// </summary>
            public const string OpenAdditionalForm = "DORBEFEN_OPEN";
            public const string MoriNFO = "act_bcb";
        }
        /// <summary>
        /// Item UIDs for label and edit pairs of date fields; each Label constant ends in "lbl" and
        /// its Edit partner ends in "Edt", with the same prefix.
        /// </summary>
        public class DateDetails
        {
            public const string ManGrecptDateLabel = "MGRDatelbl";
            public const string ManGrecptDateEdit = "MGRDateEdt";
            public const string VendorsManufacturingDateLabel = "VMDatelbl";
            public const string VendorsManufacturingDateEdit = "VMDateEdt";
            public const string ShelfDateLabel = "SHDatelbl";
            public const string ShelfDateEdit = "SHDateEdt";
            public const string ExpiryDateLabel = "EXDatelbl";
            public const string ExpiryDateEdit = "EXDateEdt";
            public const string LastInspectionDateLabel = "INDatelbl";
            public const string LastInspectionDateEdit = "INDateEdt";
            public const string ConsumeDateLabel = "CODatelbl";
            public const string ConsumeDateEdit = "CODateEdt";
            public const string InspectionDateLabel = "IDatelbl";
            public const string InspectionDateEdit = "IDateEdt";
            public const string NextInspectionDateLabel = "NIDatelbl";
            public const string NextInspectionDateEdit = "NIDateEdt";
            public const string WarningExpiryDateLabel = "WEDatelbl";
            public const string WarningExpiryDateEdit = "WEDateEdt";
            public const string WarningConsumeDateLabel = "WCDatelbl";
            public const string WarningConsumeDateEdit = "WCDateEdt";
        }

        public static void InitForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the combo is filled and moved; the
                // freeze is lifted after the last layout change.
                form.Freeze(true);

                ButtonCombo buttonCombo = (ButtonCombo)form.Items.Item("act_bcb").Specific;
                // Description-only expansion shows the translated caption in the drop-down instead
                // of the "DORBEFEN_OPEN" value.
                buttonCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                buttonCombo.ValidValues.Add("DORBEFEN_OPEN", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPENAddtBatchDetails"));
                Item itm = form.Items.Item("act_bcb");
                // Copying the height and top from item "51" puts both items on the same row at the
                // same height.
                itm.Height = form.Items.Item("51").Height;
                itm.Top = form.Items.Item("51").Top;
                // Places the combo just left of item "51" with a 5-pixel gap: if "51" has Left 400
                // and the combo has Width 100, Left becomes 400 - 5 - 100 = 295.
                itm.Left = form.Items.Item("51").Left - 5 - itm.Width;
                form.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
