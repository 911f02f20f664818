/*
 * Time scale numbered from 1, so default(TimeScaleType), which is 0, names none of its members.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model {

    public enum TimeScaleType
    {
        Day = 1,
        Week = 2,
        Month = 3,
    }
}
