/*
 * Handles item events for the form type named in the attribute. Before the form closes, it saves
 * the column layout of matrix "3"; after closing, it resets static state held by the order
 * recommendation form and its data transferer. On resize it keeps frame "4" sized around that
 * matrix.
 */
using System;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.DBComponents.SystemConfigurations;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventDataClasses;
using CylaLia.Core.UI.WindowsForms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Forms.SystemForms;
using CylaLia.ProcessForce.UI.Events.Custom.PO;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.MRP_Wizard._3___Order_Proposal;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.UI.Forms.SystemForms.MainForm;
using CylaLia.ProcessForce.Helpers;
using CylaLia.Core.DI.Database.UDF;
using static CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using SAPbobsCOM;
using CylaLia.ProcessForce.MRP.Receipt;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Extensions;
using NLog;
using CylaLia.ProcessForce.UI.Forms.UserForms.MRP.MRPWizard;
using CylaLia.ProcessForce.MRP.Receipt.Draft;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OrdRec")]
    class OrderRecommendationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Any exception while reading or saving the layout is swallowed, so the close still
            // goes ahead.
            try
            {
                var formType = form.TypeEx;
                // The layout is built from the form's user data field column ids and saved under
                // the form's TypeEx, so it applies to every instance of this form type.
                var manager = new ColumnConfigurationManager(formType, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                // Reads the current column settings from matrix "3", the same item that the resize
                // handler measures.
                manager.RetrieveFromForm(formType, form, "3");
                manager.Save(formType);
            }
            catch
            {

            }
            finally
            {
                // The form COM object is released whether or not the save succeeded.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Static members outlive the form, so they are reset after closing: the document
            // numbers, the MRP wizard flag and the cached units of measure.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item frame = items.Item("4");
            SAPbouiCOM.Item matrix = items.Item("3");
            try
            {
                // The frame is kept 10 larger than the matrix in each dimension; for example, a
                // 300 by 500 matrix gives a 310 by 510 frame.
                frame.Height = matrix.Height + 10;
                frame.Width = matrix.Width + 10;
            }
            finally
            {
                // All four COM objects are released in the reverse order of how they were fetched,
                // even if resizing throws.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(frame);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
