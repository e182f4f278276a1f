/*
 * Holds a guide stage id and step id, both fixed at construction.
 */
namespace DalveTec.Data
{
    public class GuideInfo
    {
        public GuideInfo(int id , int eventId)
        {
            StageId = id;
            StepId = eventId;
        }

        public int StageId { get; private set; }

        public int StepId { get; private set; }
    }
}
