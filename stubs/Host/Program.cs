/*
 * Stand-in for the CAD host, not the host itself: a short example that loads the CheckMate
 * assembly and calls its entry points by name through reflection, as the host does.
 *   register   RegisterChecker.register, then GetUnloadOption
 *   execute    registers the checkers, then ExecuteChecker.Main
 *   customize  registers the checkers, queues D:\NamedObjects.prt and the Report Named Objects
 *              checker, calls the node's customization handler, then commits
 */
using System;
using System.IO;
using System.Reflection;
using NXOpen;
using NXOpen.Validate;

Assembly checkMate = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "CheckMate.dll"));

object Call(string typeName, string methodName, params object[] arguments)
{
    return checkMate.GetType(typeName, true).GetMethod(methodName).Invoke(null, arguments);
}

try
{
    switch (args.Length > 0 ? args[0] : "")
    {
        case "register":
            Call("RegisterChecker", "register", new object[] { new string[0] });
            Session.LibraryUnloadOption option = (Session.LibraryUnloadOption)(int)Call("RegisterChecker", "GetUnloadOption", "");
            Console.WriteLine("Unload option: " + option);
            return 0;
        case "execute":
            Call("RegisterChecker", "register", new object[] { new string[0] });
            Call("ExecuteChecker", "Main", new object[] { new string[0] });
            return 0;
        case "customize":
            Call("RegisterChecker", "register", new object[] { new string[0] });
            dynamic executor = Activator.CreateInstance(checkMate.GetType("CheckerExecutor", true));
            executor.AddPart("D:\\NamedObjects.prt").AddChecker("Examples_NXOpenCS_ReportNamedObjects");
            Validator[] validators;
            Session.GetSession().ValidationManager.FindValidator("Check-Mate", out validators);
            validators[0].FindCheckerNode(0).Customize();
            executor.Commit();
            return 0;
        default:
            Console.Error.WriteLine("usage: Host register|execute|customize");
            return 2;
    }
}
catch (TargetInvocationException ex)
{
    Console.Error.WriteLine(ex.InnerException);
    return 1;
}
catch (Exception ex)
{
    Console.Error.WriteLine(ex);
    return 1;
}
