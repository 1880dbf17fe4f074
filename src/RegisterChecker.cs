/*
 * register creates and registers every BaseChecker subclass in this assembly, and GetUnloadOption
 * requests that the library be unloaded only at termination.
 */
using System;
using System.Reflection;
using NXOpen;

/// <summary>
/// The example to demonstrate how to register all Check-Mate checker in an assembly.
/// </summary>
class RegisterChecker
{
    public static int register(string[] args)
    {
        BaseChecker.RegisterAllCheckersInAssembly(Assembly.GetExecutingAssembly());
        return 0;
    }

    public static int GetUnloadOption(string arg)
    {
        return System.Convert.ToInt32(Session.LibraryUnloadOption.AtTermination);
    }
}
