/*
 * Immutable condition description: a type code plus a string and an integer parameter, all set in
 * the constructor and read by condition classes to test themselves.
 */
using GarviRio;



namespace DalveTec.Conditions
{
    public class ConditionInfo
    {
        public ConditionInfo(int type, string p1, int p2)
        {
            Type = type;

            Param1 = p1;
            Param2 = p2;
        }

        public int Type
        {
            get;
            private set;
        }
        public string Param1
        {
            get;
            private set;
        }

        public int Param2
        {
            get;
            private set;
        }
    }
}
