using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database.Filters;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
#if DEBUG
    [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = true)]
#endif
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string> {
                "grpCodTbx",
                "ipgSubMtx"
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                int Load;
                try
                {
                    Load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        Form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                        SetBubbleEvent(false);
                    }

                }
                catch (Exception e)
                {

                }
                
            }
            catch (Exception e)
            {
                throw;
            }
            
            
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    var Form = itemEvent.CurrentForm;
                    IItemPropertyGroup Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_ITEMPROPERTYGROUP_D) as IItemPropertyGroup;
                    try
                    {
                        Form.Freeze(true);
                        (Doc as UIUDOBean).LoadFromForm(Form);
                        (Doc as UIUDOBean).LoadToForm(Form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError",e.Message);
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
			try
            {
                try
                {
                    int DefaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/" + "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                    int DefaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/" + "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                    if (DefaultHeight == 0 || DefaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 500);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(DefaultHeight, DefaultWidth);
                    }
                }
                catch (Exception e)
                {
                    rectangleResizer = new RectangleResizer(330, 500);
                }
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
			try
            {
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var Form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(Form, "ipgSubRct");
                }

                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
			try
            {
                return
                    itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
