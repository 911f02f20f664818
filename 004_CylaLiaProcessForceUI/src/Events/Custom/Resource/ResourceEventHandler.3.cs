/*
 * Applies values picked in selection lists back onto the resource form. For each handled selection
 * it reads the source form into a resource document object, writes the chosen values onto it,
 * writes the object back to the form, and moves a form in OK mode into update mode so the change
 * can be saved. Three selection types are handled: rows of linked tools, the field of a
 * planning-information row, and the header warning field. Each path freezes the form for the round
 * trip and unfreezes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Dao;
using CylaLia.ProcessForce.API.Scheduling.Domain;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Helpers.Warnings;
using CylaLia.Core.UI.Menu.MtSales;
using CylaLia.Core.UI.Events.TypeEvents;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Helpers.Queries;
using CylaLia.Core.DI.Database.LanguageTranslations;
using CylaLia.ProcessForce.Model.Registers.ResourceRegister;

using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Helpers.PlanningForm.EventHandlers;
using CylaLia.ProcessForce.UI.Helpers.UDT;
using System.Runtime.CompilerServices;
namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceEventHandler : ApplicationItemEvent
    {

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections whose master form type is the resource form are handled; anything
            // else falls through with no effect.
            if (evargs.MasterFormTypeEx == "DORBEFEN_Resource")
            {

                if (evargs.Type == "CFL_RSC_LT01")
                {
                   
                        // A null or empty selection does nothing, and the form is never frozen.
                        if (evargs.Values != null && evargs.Values.Count > 0)
                        {
                            SAPbouiCOM.Form sourceForm = ConnectionHolder.Application.Forms.Item(FormUID);
                            sourceForm.Freeze(true);
                        // The document is filled from the form's current contents first, so
                        // writing it back keeps everything else the user has already entered.
                        IResource r = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.otResource);
                            (r as UIUDOBean).LoadFromForm(sourceForm);
                        try
                        {
                            SAPbouiCOM.Form targetForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);


                            int startingLine = evargs.Row - 1;
                            foreach (KeyValuePair<int, Dictionary<string, object>> dictionary in evargs.Values)
                            {

                                r.LinkedTools.SetCurrentLine(startingLine);
                                r.LinkedTools.U_LinkToolCode = dictionary.Value["U_RscCode"].ToString();

                                startingLine++;
                                // Once the index passes the last existing line, an empty line is
                                // appended so the next value has a row to go to; after the final
                                // value this can leave one empty trailing line.
                                if (startingLine == r.LinkedTools.Count)
                                    r.LinkedTools.Add();

                            }

                        }
                        finally
                        {
                            (r as UIUDOBean).LoadToForm(sourceForm);

                            // Because this runs in finally, the values written so far reach the
                            // form even if the loop throws. A form in OK mode is moved to update
                            // mode to mark the change as unsaved.
                            if (sourceForm.Mode == BoFormMode.fm_OK_MODE)
                                sourceForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            sourceForm.Freeze(false);
                        }
                    }
                    }
                if (evargs.Type == "CFL_PlanningInfoField")
                {
                    if (evargs.Values != null && evargs.Values.Count > 0)
                    {
                        SAPbouiCOM.Form sourceForm = ConnectionHolder.Application.Forms.Item(FormUID);
                        try
                        {
                            sourceForm.Freeze(true);
                            IResource r = UdoFactoryClass.CreateDocument("",ObjectTypes.otResource);
                            (r as UIUDOBean).LoadFromForm(sourceForm);
                            r.PlanningInformation.SetCurrentLine(evargs.Row - 1);
                            // Only the first selected entry is used. Its FieldId value becomes the
                            // field of the row from which the list was opened.
                            r.PlanningInformation.U_Field = evargs.Values[evargs.Values.Keys.First()]["FieldId"].ToString();
                            // Called after U_Field is assigned, so it runs against the newly
                            // chosen field.
                            r.PlanningInformation.SetSqlVariable();
                            (r as UIUDOBean).LoadToForm(sourceForm);
                            if (sourceForm.Mode == BoFormMode.fm_OK_MODE)
                                sourceForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            sourceForm.Freeze(false);
                            // The form's COM reference is released after the form is unfrozen.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sourceForm);
                        }
                    }
                }
                if (evargs.Type == "CFL_WarningField")
                {
                    if (evargs.Values != null && evargs.Values.Count > 0)
                    {
                        SAPbouiCOM.Form sourceForm = ConnectionHolder.Application.Forms.Item(FormUID);
                        try
                        {
                            sourceForm.Freeze(true);
                            IResource r = UdoFactoryClass.CreateDocument("",ObjectTypes.otResource);
                            (r as UIUDOBean).LoadFromForm(sourceForm);
                            // The same steps as the planning path, but the value goes to a header
                            // field, so no line is selected first.
                            r.U_WarningField = evargs.Values[evargs.Values.Keys.First()]["FieldId"].ToString();

                            r.SetWarningSqlVariable();
                            (r as UIUDOBean).LoadToForm(sourceForm);
                            if (sourceForm.Mode == BoFormMode.fm_OK_MODE)
                                sourceForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            sourceForm.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sourceForm);
                        }
                    }
                }
                }
        }
        /// <summary>
        /// Picker clicks on this form are accepted without any action.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
