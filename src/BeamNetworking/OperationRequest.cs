/*
 * Holds an operation code and its parameters; a new request starts with an empty, non-null
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class OperationRequest
    {
        public Byte OperationCode;
        public Dictionary<Byte, Object> Parameters;
        public OperationRequest()
        {
            Parameters = new Dictionary<Byte, Object>();
        }
    }
}
