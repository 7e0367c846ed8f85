/*
 * Carries an operation's code, short return code, debug text and parameters, which BFProtocol
 * writes and reads in that order.
 */
using System;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class OperationResponse
    {
        public Byte OperationCode;
        public Int16 ReturnCode;
        public String DebugMessage;

        public Dictionary<Byte, Object> Parameters;

        public OperationResponse()
        {
            this.Parameters = new Dictionary<Byte, Object>();
        }

        /// <summary>
        /// A missing key reads as null instead of throwing; setting a key adds or replaces its
        /// entry.
        /// </summary>
        public Object this[Byte parameterCode]
        {
            get
            {
                Object o;
                if (this.Parameters.TryGetValue(parameterCode, out o))
                    return o;

                return null;
            }
            set
            {
                this.Parameters[parameterCode] = value;
            }
        }

    }
}
