using System;
using System.Collections.Generic;

namespace DF
{
    /// <summary>
    /// The kinds of events; the values count up from 0 in this order.
    /// </summary>
    public enum EEventType
    {
        EEventType_None,
        EEventType_RisingCrossing,
        EEventType_FallingCrossing,
        EEventType_EnterBand
    }

    /// <summary>
    /// An event to find in a signal: a rising or falling crossing of V1, or entering the band V1..V2.
    /// </summary>
    [Serializable]
    public class EventDefinition
    {
        public delegate EventOccurrence EventAtDelegate(float[] data, int index, SampleTime time);

        public EventDefinition(EEventType inType, bool inHasDuration, string inName, string inDescription, float inV1, float inV2)
        {
            Type = inType;
            HasDuration = inHasDuration;
            Name = inName;
            Description = inDescription;
            V1 = inV1;
            V2 = inV2;
        }

        public EEventType Type { get; private set; }

        public bool HasDuration { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public float V1 { get; private set; }

        public float V2 { get; private set; }

        /// <summary>
        /// Each type compares a sample with the one before it.
        /// </summary>
        public SampleTime RequiredDataHistory
        {
            get { return SampleTime.One; }
        }

        public EventAtDelegate GetEventAtDelegate()
        {
            return EventAt;
        }

        /// <summary>
        /// The event that starts at index, lasting while its condition holds, or null.
        /// </summary>
        private EventOccurrence EventAt(float[] data, int index, SampleTime time)
        {
            if (index < 1 || Holds(data[index - 1]) || !Holds(data[index]))
            {
                return null;
            }
            int end = index;
            while (HasDuration && end < data.Length && Holds(data[end]))
            {
                end++;
            }
            return new EventOccurrence(this, time, new SampleTime(end - index));
        }

        private bool Holds(float inValue)
        {
            switch (Type)
            {
                case EEventType.EEventType_RisingCrossing:
                    return inValue >= V1;
                case EEventType.EEventType_FallingCrossing:
                    return inValue < V1;
                case EEventType.EEventType_EnterBand:
                    return inValue >= V1 && inValue <= V2;
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class EventDefinitionList : List<EventDefinition>
    {
        public bool Contains(string inName)
        {
            return Exists(ed => ed.Name == inName);
        }
    }

    public class EventOccurrence
    {
        public EventOccurrence(EventDefinition inDefinition, SampleTime inTime, SampleTime inDuration)
        {
            Definition = inDefinition;
            Time = inTime;
            Duration = inDuration;
        }

        public EventDefinition Definition { get; private set; }

        public SampleTime Time { get; private set; }

        public SampleTime Duration { get; private set; }
    }
}
