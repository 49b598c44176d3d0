// Stands in for Photon PUN's PhotonView: sends RPCs to the other player and, to All, to this object's [PunRPC] methods.
using System;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // As PUN, All reaches the other player too and runs here at once.
        PhotonNetwork.sentToOthers.Add((methodName, parameters));
        if (target == PhotonTargets.All)
            Call(methodName, parameters);
    }

    // PhotonNetwork.DeliverFromOther reaches every live view through EngineLoop.Broadcast.
    private void OnRpcFromOther(string methodName, object[] parameters)
    {
        Call(methodName, parameters);
    }

    private void Call(string methodName, object[] parameters)
    {
        foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
        {
            MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || !m.IsDefined(typeof(PunRPCAttribute), true))
                continue;
            object[] args = parameters;
            ParameterInfo[] p = m.GetParameters();
            // An array sent as the params list arrives as that array.
            if (p.Length == 1 && p[0].ParameterType.IsArray && !(args.Length == 1 && p[0].ParameterType.IsInstanceOfType(args[0])))
            {
                Array a = Array.CreateInstance(p[0].ParameterType.GetElementType(), args.Length);
                Array.Copy(args, a, args.Length);
                args = new object[] { a };
            }
            m.Invoke(b, args);
        }
    }
}
