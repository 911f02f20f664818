using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals
{
    public class StringTaskFieldSertType : TaskFieldSerchType<string>
    {
        public StringTaskFieldSertType()
            : base()
        {
            this.CanSerch = true;
        }

        /// <summary>
        /// Two values made only of digits are compared as numbers, so "9" comes before "10".
        /// Otherwise the comparison is case-insensitive text. Digit strings that do not parse
        /// as an int are compared as text.
        /// </summary>
        public override int Comparer(TaskItem a, TaskItem b)
        {
            var oa = this.GetValue(a);
            var ob = this.GetValue(b);
            if (!String.IsNullOrEmpty(oa) && !String.IsNullOrEmpty(ob) && oa.All(char.IsDigit) && ob.All(char.IsDigit))
            {
                int na, nb;
                if (int.TryParse(oa, out na) && int.TryParse(ob, out nb))
                    return na.CompareTo(nb);
            }
            return String.Compare(this.GetValue(a), this.GetValue(b), true);
        }

        /// <summary>
        /// Case-insensitive substring search. A null search value or a null field never matches.
        /// </summary>
        public override bool Contains(TaskItem a, object value)
        {
            if (value == null)
            {
                return false;
            }
            var b = this.GetValue(a);
            if (b == null)
                return false;
            return b.ToLower().Contains(value.ToString().ToLower());
        }


    }




}
