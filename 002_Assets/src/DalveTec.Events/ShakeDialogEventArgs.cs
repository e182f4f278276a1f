/*
 * Event payload for shaking the dialog: duration, strength, vibrato and randomness, fixed by the
 * constructor. The strength argument is exposed as the property Strenth, and Vibrato is the only
 * integer value.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class ShakeDialogEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShakeDialogEventArgs).GetHashCode();

        public ShakeDialogEventArgs(float duration, float strength, int vibrato, float randomness)
        {
            Duration = duration;
            Strenth = strength;
            Vibrato = vibrato;
            Randomness = randomness;
        }

        public override int Id => EventID;

        public float Duration { get; private set; }
        public float Strenth { get; private set; }
        public int Vibrato { get; private set; }
        public float Randomness { get; private set; }

        public override void Clear()
        {
        }
    }
}
