using System;
using System.IO;
using NXOpen;
using NXOpen.Validate;
using Xunit;

// The session of the stand-in is one per process, as in the host, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
    public const string CheckerId = "Examples_NXOpenCS_ReportNamedObjects";
    public const string PartPath = "D:\\NamedObjects.prt";
    private static string registrationLog;

    /// <summary>
    /// Registers the checkers once, as the host does at start-up, and returns that log.
    /// </summary>
    public static string Register()
    {
        return registrationLog ??= Capture(() => RegisterChecker.register(new string[0])).Error;
    }

    public static (string Out, string Error) Capture(Action action, string input = "")
    {
        TextWriter oldOut = Console.Out, oldError = Console.Error;
        TextReader oldIn = Console.In;
        StringWriter output = new StringWriter(), error = new StringWriter();
        Console.SetOut(output);
        Console.SetError(error);
        Console.SetIn(new StringReader(input));
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldError);
            Console.SetIn(oldIn);
        }
        return (output.ToString(), error.ToString());
    }

    public static Validator Validator()
    {
        Validator[] validators;
        Session.GetSession().ValidationManager.FindValidator("Check-Mate", out validators);
        return validators[0];
    }
}

/// <summary>
/// A temporary current folder that holds D/NamedObjects.prt with the given lines.
/// </summary>
sealed class PartFolder : IDisposable
{
    private readonly string previous = Directory.GetCurrentDirectory();
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public PartFolder(string part)
    {
        Directory.CreateDirectory(Path.Combine(folder, "D"));
        File.WriteAllText(Path.Combine(folder, "D", "NamedObjects.prt"), part);
        Directory.SetCurrentDirectory(folder);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(folder, true);
    }
}

/// <summary>
/// A checker with a parameter of every supported type and no dialog of its own.
/// </summary>
class AllTypesChecker : BaseChecker
{
    public static bool IsRegistered;

    public AllTypesChecker()
    {
        ClassId = "Tests_AllTypes";
        AddParameter("Int", "Int", 7);
        AddParameter("Ints", "Ints", new[] { 1, 2 });
        AddParameter("Bools", "Bools", new[] { true, false });
        AddParameter("Double", "Double", 2.5);
        AddParameter("Doubles", "Doubles", new[] { 0.5 });
        AddParameter("Strings", "Strings", new[] { "a", "b" });
        AddParameter("Point", "Point", new Point3d(1, 2, 3));
        AddParameter("Points", "Points", new[] { new Point3d(4, 5, 6) });
        AddParameter("Vector", "Vector", new Vector3d(0, 0, 1));
        AddParameter("Vectors", "Vectors", new Vector3d[0]);
        AddNXObjectParameter("Object", "Object", null);
        AddNXObjectParameter("Objects", "Objects", new NXObject[0]);
    }

    public static void EnsureRegistered()
    {
        new AllTypesChecker().Register();
    }

    public override void DoCheck()
    {
        PrintChecker();
    }
}
