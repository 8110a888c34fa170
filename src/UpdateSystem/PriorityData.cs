/*
 * Orders HTTP resource requests by priority, where a smaller number ranks first and id breaks
 * ties. CheckPriorityChange only ever lowers the stored number and reports whether it did.
 */
namespace UpdateSystem
{
    // used for HTTP resouce priority control.
    public class PriorityData
    {
        public sbyte priority;
        public int id;

        public bool CheckPriorityChange(sbyte input_priority)
        {
            if(input_priority < priority)
            {
                priority = input_priority;
                return true;
            }
            return false;
        }

        internal static int Compare(PriorityData n1, PriorityData n2)
        {
            // Priority 1 sorts before 3. With equal priorities, id 4 sorts before id 9.
            int p = n1.priority - n2.priority;
            if (p == 0)
                return n1.id - n2.id;
            return p;
        }
    }
}
