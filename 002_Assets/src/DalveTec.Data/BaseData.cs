/*
 * Abstract base whose subclasses must supply a Clear method.
 */
namespace DalveTec.Data
{
    public abstract class BaseData
    {
        public abstract void Clear();
    }
}
