/*
 * Two enums, one for sort direction and one for day, week or month steps. Both start at zero (None
 * and Days).
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls {
    public enum SortType
    {
        None = 0,
        Asc,
        Desc,
    }
    public enum UpdateTimeType
    {
        Days = 0,
        Weeks,
        Month
    }
}
