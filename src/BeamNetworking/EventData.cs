using System;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class EventData
    {
        //This dictionary is the contract for common parameter codes
        public Dictionary<Byte, Object> Parameters;

        //Recommended parameter keys
        public Byte CodeKey = 244;
        public Byte SenderKey = 254;
        public Byte CustomDataKey = 245;

        //Constructors
        public EventData()
        {
            Parameters = new Dictionary<Byte, Object>();
        }

        public EventData(Dictionary<Byte, Object> Parameters)
        {
            this.Parameters = Parameters;
        }

        public Object this[Byte key]
        {
            get
            {
                Object o;
                if (Parameters.TryGetValue(key, out o))
                    return o;

                return null;
            }
        }

        //Returns the EvCode for this event
        public Byte Code
        {
            get
            {
                return (Byte)Parameters[this.CodeKey];
            }
            set
            {
                Parameters[this.CodeKey] = value;
            }
        }
        
        //Returns the Sender number for this packet. 0 if not available  
        public int Sender
        {
            get
            {
                if (this[this.SenderKey] != null)
                    return (Int32)this[this.SenderKey];
                return 0;
            }
        }

        //Returns custom event data
        public Object CustomData
        {
            get
            {
                return Parameters[this.CustomDataKey];
            }
        }

    }
}
