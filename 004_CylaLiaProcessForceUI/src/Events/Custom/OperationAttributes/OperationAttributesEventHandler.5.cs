#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{

    using System;
    using System.Collections.Generic;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Registers;
    using CylaLia.Core.UI.Attributes;




    

    [EnableEvent("DORBEFEN_OpAttr")]
    public class  OperationAttributesEventHandler : ApplicationItemEvent
    {

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
           if(itemEvent.ItemUID=="add")
            {
                var form = itemEvent.CurrentForm;
                (form.Items.Item("mtx_0").Specific as SAPbouiCOM.Matrix).FlushToDataSource();
                SAPbouiCOM.UserDataSource uds = form.DataSources.UserDataSources.Item("FatherUID");
                // FatherUID holds the parent form's UID. It is trimmed before lookup.
                SAPbouiCOM.Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(uds.Value.Trim());
                SAPbouiCOM.DBDataSource oGridTable = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                SAPbouiCOM.DBDataSource outdt = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                
               
                // Parent rows are matched by resource and parameter code, not by position. Parent
                // rows with no match keep their values.
                CopyDatasources(oGridTable, ref outdt);

                
                // Close the window after first click accept
                SetBubbleEvent(false);
                form.Close();
            }
        }


       private void CopyDatasources(SAPbouiCOM.DBDataSource inds, ref SAPbouiCOM.DBDataSource outds)
        {
             // Keyed by row index so that repeated resource:parameter pairs don't throw. The first
             // dialog row with a key wins.
             var inKeys=new Dictionary<int,string>();
            //loop through all rows of DB DataSource - lets call rows "old rows"
            for(var i=0; i<inds.Size;i++) 
            {
                 //Build "key" from [resource code]:[parameter code]
                 var key=inds.GetValue("U_ResCode",i).Trim()+":"+inds.GetValue("U_ParCode",i).Trim();
                 //add key to dictionary with old row number
                 inKeys.Add(i, key);
                 
            }
            
            //loop through new rows of secound datasource
            for (var i=0; i<outds.Size; i++) 
            {
                //Build "key" from [resource code]:[parameter code]
                var key=outds.GetValue("U_ResCode",i).Trim()+":"+outds.GetValue("U_ParCode",i).Trim();
                
                //look for key in dictionary
                foreach (KeyValuePair<int, string> item in inKeys) {
                    if (item.Value.Equals(key)) {
                    	//if found copy values from old datasource line with _this_ key to new datasource line with _this_ key
                    	for(var colIdx=0; colIdx<outds.Fields.Count; colIdx++) {
                    	    // Copies by column index across the parent's field count. This relies
                    	    // on both sides using the same @DORBEFEN_OPE3 layout. The key columns are
                    	    // copied too, but they are already equal.
                    	    String val= inds.GetValue(colIdx, item.Key).Trim();
                    	    outds.SetValue(colIdx, i, val);
                    	}
                    	//stop
                    	break;
                    }
                }
            }
            

        }





        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
            {
                if(string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                {
                    // No second modal form is open, so no modal form is tracked after this one
                    // closes.
                    ApplicationItemEventRegister.ModalFORMUID = string.Empty;
                }
                else
                {
                    // A second modal form is still open, so it becomes the tracked modal form and
                    // its slot is cleared.
                    ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                    ApplicationItemEventRegister.SecoudModalFormUID = string.Empty;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the operation attributes form type.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }


       public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
       {
       }

    }
}
#pragma warning restore 1591
