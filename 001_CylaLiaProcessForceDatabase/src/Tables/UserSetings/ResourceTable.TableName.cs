namespace CylaLia.ProcessForce.Database.Tables.UserSetings
{
    // The table's name and object code, which the first commit does not give: the Gantt screen's handlers
    // keep each user's settings (U_Settting, U_UserSign, U_Value, U_LValue: this class's fields) in
    // "@DORBEFEN_OUST" through the general service "DORBEFEN_USERSETT", and the upgrade action
    // DeleteOldGanttColumnConfigSetting deletes from that table.
    partial class ResourceTable
    {
        protected override string TableName => "DORBEFEN_OUST";
        protected override string ObjectCode => "DORBEFEN_USERSETT";
    }
}
