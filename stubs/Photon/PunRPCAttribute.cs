// Stands in for Photon PUN's [PunRPC]: marks the methods an RPC may call.
using System;

public class PunRPCAttribute : Attribute
{
}
