/*
 * Empty attribute with no members, usable only as a marker on code.
 */
namespace BeamNetworking
{
    using System;
    public class BeamRPC : Attribute { }
}
