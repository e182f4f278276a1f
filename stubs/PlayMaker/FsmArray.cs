// Stand-in for PlayMaker (HutongGames.PlayMaker): FsmArray, an action field holding a list of values.
namespace HutongGames.PlayMaker
{
    public class FsmArray
    {
        private object[] m_Values;

        internal FsmArray(object[] values)
        {
            m_Values = values ?? new object[0];
        }

        public int Length
        {
            get { return m_Values.Length; }
        }

        public object[] Values
        {
            get { return m_Values; }
        }

        public object Get(int index)
        {
            return m_Values[index];
        }
    }
}
