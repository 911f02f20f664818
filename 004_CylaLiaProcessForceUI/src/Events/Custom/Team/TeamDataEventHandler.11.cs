using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    [Log]
    internal partial class TeamDataEventHandler : ApplicationDataEvent
    {
        #region Constructor

        public TeamDataEventHandler()
        {
        }

        #endregion

        #region Overriden Functions

        /// <summary>
        /// This function allows for intercepting the event of Adding a new Document
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form oForm;
                ITeam udo;

                try
                {
                    oForm = businessObjectInfo.CurrentForm;
                    // A new bean is made for each add and filled from the current form, so the
                    // check sees what the user entered.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TeamObject) as ITeam;
                    ((UIUDOBean)udo).LoadFromForm(oForm);

                    try
                    {
                        // The bean's check decides whether the add goes on; a false result blocks
                        // the save through SetBubbleEvent.
                        SetBubbleEvent(((UIUDOBean)udo).LoadToFormBeforeAdd(oForm));
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // A check that throws blocks the add as well, and the error text goes both
                        // to the status bar and to SetBubbleEvent.
                        SetBubbleEvent(false, e.Message);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This function allows for intercepting the event of Adding a new Document after the DI API operation was performed.
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form oForm;

                try
                {
                    oForm = businessObjectInfo.CurrentForm;

                    // Clearing the name fields is best effort; a missing data source is ignored so
                    // a successful add is never reported as failed.
                    try
                    {
                        oForm.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
                        oForm.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
                        oForm.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This function allows for intercepting the event of Updating a Document
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // The form and bean are kept in fields so OnFormDataUpdateAfter can reuse
                    // them; that handler reads them without checking, so it relies on this one
                    // having run first for the same form.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempTeamUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TeamObject) as ITeam;
                    ((UIUDOBean)tempTeamUdo).LoadFromForm(tempForm);

                    try
                    {
                        SetBubbleEvent(((UIUDOBean)tempTeamUdo).LoadToFormBeforeUpdate(tempForm));
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // As for adding, an exception from the update check blocks the save rather
                        // than letting it through.
                        SetBubbleEvent(false, e.Message);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This function allows for intercepting the event of Updating a Document after the DI API operation was performed.
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    try
                    {
                        // Adding a data source that already exists throws, so the error is
                        // swallowed to let a second update on the same form reach LoadToForm.
                        tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                    }
                    catch (Exception)
                    {
                    }
                    ((UIUDOBean)tempTeamUdo).LoadToForm(tempForm);
                    // The "Load" flag is set only after LoadToForm returns; if reloading throws,
                    // the flag keeps its previous value.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This function allows for intercepting the event of Loading a Document after the DI API operation was performed.
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form oForm;

                try
                {
                    oForm = businessObjectInfo.CurrentForm;

                    // The document is filled from the form and then written back, so the form
                    // shows what LoadToForm derives from the loaded data.
                    ITeam oDoc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TeamObject) as ITeam;

                    ((UIUDOBean)oDoc).LoadFromForm(oForm);
                    ((UIUDOBean)oDoc).LoadToForm(oForm);
                    // After reloading, a form not in view mode is put in OK mode, so the refill
                    // does not leave it marked as changed.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This function decides whether this handler supports the event.
        /// </summary>
        /// <param name="businessObjectInfo">All Document data send from UI.</param>  
        /// <returns>True if the event is supported.</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                bool supported = false; //if mark as false then not supported

                try
                {
                    // Only events from the "DORBEFEN_Team" form are handled; every other form type
                    // returns false.
                    supported = businessObjectInfo.FormTypeEx == "DORBEFEN_Team"; //check object type                
                }
                catch (Exception)
                {
                    throw;
                }

                return supported;
            }

        }
        #endregion
    }
}
