/*
 * Handles data events of forms whose type is "CT_PC_OCCT". HandleEvent accepts only that form
 * type. OnFormDataAddAfter then clicks item "4" on the form, but only once an add has succeeded
 * and GetBubbleEvent returns true. Both methods rethrow any exception unchanged.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.SBO.Context;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostCategory;
using SAPbouiCOM;
using CylaLia.ProcessForce.DAO.Queries;
using CylaLia.Core.UI;
using CylaLia.Core.UI.DataBinding;
using CylaLia.Core.UI.Forms.DataControl;
using CylaLia.Core.UI.Structures;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Custom.Base;


namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // All three conditions must hold: a failed add leaves the form untouched, and the
                // form type is checked again so the click never reaches another form.
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
                    businessObjectInfo.CurrentForm.Items.Item("4").Click();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The match is exact and case-sensitive; a null FormTypeEx throws a
                // NullReferenceException here, which the catch below rethrows.
                bool isObsługiwana = businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
                return isObsługiwana;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
