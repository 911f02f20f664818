/*
 * Handles the DORBEFEN_PMSchedule form: it registers the header fields and matrices to validate,
 * skips matrix loads while a counter in the form's "Load" user data source is positive, and
 * provides helpers for the route template combo and related user data sources.
 * LoadMaterialTemplates fills the "RTempMoCmb" combo from the schedule's route templates.
 * GetCurrentTemplateLineNo reads an integer line number from "RTempMO", and ClearMaterialListData
 * empties that source along with three others. Every method releases each COM object it fetched in
 * a finally block, in the reverse order of fetching.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms;
using SBO = SAPbobsCOM;
using System;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.XML.Forms.Attributes;
using System.Collections.Generic;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using System.Xml.Linq;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// Binds this handler to the DORBEFEN_PMSchedule form type.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// -1 is the same value GetCurrentTemplateLineNo returns when "RTempMO" holds no line
        /// number.
        /// </summary>
        public ScheduleEventHandler()
        {
            CurrentTemplateRowNo = -1;
            // These are the UIDs of the header fields and DORBEFEN_PMS* matrices that are checked on
            // this form.
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("CodeTbx");
            ItemsToValidate.Add("MiCodeTbx");
            ItemsToValidate.Add("MetTypeTbx");
            ItemsToValidate.Add("DORBEFEN_PMS1");
            ItemsToValidate.Add("DORBEFEN_PMS2");
            ItemsToValidate.Add("DORBEFEN_PMS3");
            ItemsToValidate.Add("DORBEFEN_PMS4");
            ItemsToValidate.Add("DORBEFEN_PMS5");
            ItemsToValidate.Add("DORBEFEN_PMS6");
            ItemsToValidate.Add("DORBEFEN_PMS7");
            ItemsToValidate.Add("DORBEFEN_PMS8");
            ItemsToValidate.Add("DORBEFEN_PMS9");
            ItemsToValidate.Add("CT_PFPMS10");
            ItemsToValidate.Add("CT_PFPMS11");
            
            CurrentTemplateRowNo = -1;

            // przygotowanie wielkości i pozycji okien dla poszczególnych sytuacji
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/PlantMaintenance/Schedule/ScheduleForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress. Each call
        /// while the count is positive cancels the load and decrements the count. For example,
        /// starting at "2", the first two loads are cancelled (2→1, 1→0) and the third goes ahead.
        /// An empty or non-numeric value makes Convert.ToInt32 throw, and the inner catch swallows
        /// that, so the load proceeds. Errors raised while fetching the form or its data sources
        /// are rethrown to the caller.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                DataSource dataSource = frm.DataSources;
                UserDataSources udss = dataSource.UserDataSources;
                UserDataSource loadCountingDBDataSource = udss.Item("Load");
                {
                    try
                    {
                        int loadCount = Convert.ToInt32(loadCountingDBDataSource.ValueEx);

                        if (loadCount > 0)
                        {
                            // Cancelling the bubble stops the default matrix load for this event
                            // only; the decremented count decides what happens on the next one.
                            this.SetBubbleEvent(false);
                            loadCountingDBDataSource.ValueEx = (loadCount - 1).ToString();
                        };
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(loadCountingDBDataSource);
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(frm);
                    }
                }
            }
            catch (Exception)
            {                
                throw;
            }
        }

        // ============= Funkcje wykorzystywane w handlerach określonych wyżej jako wywoływane w ramach typowych akcji
        internal static void ClearMaterialListData(Form form)
        {
            // Empties the stored template line and the three "RML*" sources. After this call,
            // GetCurrentTemplateLineNo returns -1 until a new line number is written.
            DataSource ds = form.DataSources;
            UserDataSources udss = ds.UserDataSources;
            UserDataSource currentTemplateDataSource = udss.Item("RTempMO");
            UserDataSource materialTemplateCodeDataSource = udss.Item("RMLCode");
            UserDataSource materialTemplateNameDataSource = udss.Item("RMLDesc");
            UserDataSource materialTemplateClassDataSource = udss.Item("RMLClass");
            try
            {
                currentTemplateDataSource.ValueEx = "";
                materialTemplateCodeDataSource.ValueEx = "";
                materialTemplateNameDataSource.ValueEx = "";
                materialTemplateClassDataSource.ValueEx = "";
            }
            finally
            {
                Memory.ReleaseComObject(materialTemplateClassDataSource);
                Memory.ReleaseComObject(materialTemplateNameDataSource);
                Memory.ReleaseComObject(materialTemplateCodeDataSource);
                Memory.ReleaseComObject(currentTemplateDataSource);
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
            };
        }

        internal static void LoadMaterialTemplates(Form form, ISchedule udo)
        {
            Items items = form.Items;
            Item item = items.Item("RTempMoCmb");
            ComboBox combo = item.Specific as ComboBox;
            ValidValues vvs = combo.ValidValues;
            try
            {
                // Values are removed by index from the last one down, because each removal shifts
                // later entries toward the front and a forward loop would skip every other value.
                for (int i = vvs.Count - 1; i >= 0 ; i--)
                {
                    vvs.Remove(i, BoSearchKey.psk_Index);
                };
                foreach (var template in udo.RouteTemplates)
                {
                    // Templates with an empty code are left out, so combo values can skip line
                    // numbers, for example 1, 3 and 4.
                    if (!(string.IsNullOrEmpty(template.U_TemplateCode)))
                    {
                        // The combo value is the template's line number as text and its
                        // description is the template code. This number is the kind of text
                        // GetCurrentTemplateLineNo parses back into an integer.
                        vvs.Add(template.U_LineNum.ToString(), template.U_TemplateCode);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(vvs);
                Memory.ReleaseComObject(combo);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        private int GetCurrentTemplateLineNo(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources udss = ds.UserDataSources;
            UserDataSource currentTemplateDataSource = udss.Item("RTempMO");
            try
            {
                // An empty value returns -1. A non-numeric value throws from Convert.ToInt32 to
                // the caller, and the finally block still releases the COM objects.
                if (string.IsNullOrEmpty(currentTemplateDataSource.ValueEx)) return -1;
                return Convert.ToInt32(currentTemplateDataSource.ValueEx);
            }
            finally
            {
                Memory.ReleaseComObject(currentTemplateDataSource);
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(ds);
            }
        }

    }
}
