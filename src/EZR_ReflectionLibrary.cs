using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Easy replay reflection library.
/// You can use reflection functions to get information about fields, methods, classes, structures and so on for a type
/// </summary>
public static class EZR_ReflectionLibrary
{
    /// <summary>
    /// Check if there is any method in "EZReplayManager" class wich name equal "functionName"
    /// Use this function before call your recording method to avoid errors/exceptions
    /// </summary>
    /// <param name="functionName">function wich you are looking for</param>
    /// <returns>return true if the function exist, false otherwise</returns>
    public static bool functionExist(string functionName)
    {
        // GetType gives the runtime type, so methods declared on a subclass are found too.
        Type type = EZReplayManager.get.GetType();

        // GetMethods() lists only public methods, inherited ones included; the name match is exact
        // and case-sensitive.
        foreach (MethodInfo mi in type.GetMethods())
        {
            if (mi.Name == functionName)
            {
                return true;
            }
        }
        return false;
    }
}
