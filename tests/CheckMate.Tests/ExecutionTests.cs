/*
 * Runs ExecuteChecker.Main and CheckerExecutor against a temporary part folder, then checks the
 * captured console output and the log file under D/logs. Each test first calls TestHost.Register
 * so that the checkers exist. Tests that use Part also change the current folder through
 * PartFolder, so relative paths such as D/logs resolve inside that folder. The other tests cover
 * refused targets, an unknown log option, a name with no live objects, and the printed form of
 * every parameter type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NXOpen.Validate;
using Xunit;

public class ExecutionTests
{
    /// <summary>
    /// Of the four part lines, the first and last are Object and the third is Object marked
    /// |deleted, so the expected count for Object is 2.
    /// </summary>
    const string Part = "Object\nPlate\nObject|deleted\nObject\n";

    [Fact]
    public void ExecuteCheckerCountsLiveNamedObjectsAndAppendsTheLog()
    {
        TestHost.Register();
        using PartFolder folder = new PartFolder(Part);

        string listing = TestHost.Capture(() => ExecuteChecker.Main(new string[0])).Out;
        // This second run discards its output, so the log must hold each entry twice: 2 count
        // lines, and 2 runs × 2 objects = 4 informational lines, which shows the log is appended
        // to rather than rewritten.
        TestHost.Capture(() => ExecuteChecker.Main(new string[0]));

        Assert.Contains("ObjectName = Object", listing);
        Assert.Contains("LogMessage = Group Name", listing);
        Assert.Contains("Count of named objects: 2", listing);
        string log = File.ReadAllText("D/logs/NamedObjects.log");
        Assert.Equal(2, Regex.Matches(log, "Count of named objects: 2").Count);
        Assert.Equal(4, Regex.Matches(log, "InformationalMessage: \\d+ Object").Count);
    }

    [Fact]
    public void ExecutorRefusesBadTargetsAndCommitWithoutCheckerRunsNothing()
    {
        TestHost.Register();
        CheckerExecutor executor = new CheckerExecutor().AddPart(TestHost.PartPath);

        // With no checker added, Commit is expected to print nothing, yet the part is still
        // expected to be loaded as the single part node.
        Assert.Equal("", TestHost.Capture(() => executor.Commit()).Out);
        PartNode[] partNodes;
        TestHost.Validator().GetPartNodes(out partNodes);
        Assert.Single(partNodes);

        executor.AddChecker(TestHost.CheckerId);
        // Assert.Throws needs the exact type, so a subclass of Exception thrown by SetParameter
        // would fail these checks.
        Assert.Throws<Exception>(() => executor.SetParameter("ObjectName", "Plate", 1));
        Assert.Throws<Exception>(() => executor.SetParameter("NoSuchTitle", "Plate"));
    }

    [Fact]
    public void UnknownLogOptionFailsBeforeAnythingIsLogged()
    {
        TestHost.Register();
        using PartFolder folder = new PartFolder(Part);
        CheckerExecutor executor = new CheckerExecutor().AddPart(TestHost.PartPath)
            .AddChecker(TestHost.CheckerId).SetParameter("LogOption", "LOG_LOUD");

        string listing = null;
        // Capture has no catch, so the exception leaves before the assignment and listing stays
        // null; the test also expects no D/logs folder to have been created.
        Assert.Throws<KeyNotFoundException>(() => listing = TestHost.Capture(() => executor.Commit()).Out);

        Assert.Null(listing);
        Assert.False(Directory.Exists("D/logs"));
    }

    [Fact]
    public void NoLiveObjectOfTheNameIsSkipped()
    {
        TestHost.Register();
        using PartFolder folder = new PartFolder(Part);
        // These options are set through static GetValidatorOptions calls before the executor is
        // built, and the test then reads the log from D/logs in the temporary folder.
        CheckerExecutor.GetValidatorOptions().GenerateLogFile = true;
        CheckerExecutor.GetValidatorOptions().LogFileDirectory = "D:\\logs";

        string listing = TestHost.Capture(() => new CheckerExecutor().AddPart(TestHost.PartPath)
            .AddChecker(TestHost.CheckerId).SetParameter("ObjectName", "Bolt").Commit()).Out;

        Assert.Contains("Count of named objects: 0", listing);
        Assert.Contains("Skipped:", File.ReadAllText("D/logs/NamedObjects.log"));
    }

    [Fact]
    public void PrintCheckerListsEveryParameterType()
    {
        TestHost.Register();
        AllTypesChecker.EnsureRegistered();
        // Invariant culture keeps the decimal separator as '.', matching expected texts such as
        // 2.500000.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        using PartFolder folder = new PartFolder(Part);

        string listing = TestHost.Capture(() => new CheckerExecutor().AddPart(TestHost.PartPath)
            .AddChecker("Tests_AllTypes").Commit()).Out;

        string[] lines =
        {
            "Disabled = False", "LogOption = LOG_INFO", "LogMessage = ", "Int = 7", "Ints = [1, 2]",
            "Bools = [True, False]", "Double = 2.500000", "Doubles = [0.500000]", "Strings = [a, b]",
            "Point = Point{1.000000, 2.000000, 3.000000}", "Points = [Point{4.000000, 5.000000, 6.000000}]",
            "Vector = Vector{0.000000, 0.000000, 1.000000}", "Vectors = []", "Object = ", "Objects = []"
        };
        foreach (string line in lines)
        {
            // The eight-space indent and the trailing newline make each match a whole line, so Int
            // = 7 would not match a printed Int = 70.
            Assert.Contains("        " + line + "\n", listing);
        }
    }
}
