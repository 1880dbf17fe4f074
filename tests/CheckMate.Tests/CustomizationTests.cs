/*
 * Checks the customization of a Check-Mate checker node through the console dialog. Values typed
 * into the dialog are used by the next Commit, a log option that is not in the enumeration's list
 * ends in an error box, and a checker without a dialog puts a status line.
 */
using NXOpen.Validate;
using Xunit;

public class CustomizationTests
{
    [Fact]
    public void DialogWritesTypedValuesThatTheNextRunUses()
    {
        TestHost.Register();
        using PartFolder folder = new PartFolder("Object\nWidget\nWidget|deleted\n");
        CheckerExecutor executor = new CheckerExecutor().AddPart(TestHost.PartPath).AddChecker(TestHost.CheckerId);
        CheckerNode node = TestHost.Validator().FindCheckerNode(0);

        // Each input line answers one value block in order, and an empty line keeps that block's
        // current value.
        string dialog = TestHost.Capture(() => node.Customize(), "\n\nWidget\nLOG_WARNING\nTyped note\n").Out;
        string listing = TestHost.Capture(() => executor.Commit()).Out;

        Assert.Contains("Report Named Objects (NX Open for C#)", dialog);
        Assert.Contains("Object Name [Object]: ", dialog);
        Assert.Contains("Log Option [LOG_INFO]: ", dialog);
        Assert.Contains("ObjectName = Widget", listing);
        Assert.Contains("LogOption = LOG_WARNING", listing);
        Assert.Contains("LogMessage = Typed note", listing);
        // Two objects are named Widget, but the second is marked deleted, so the expected count of
        // 1 leaves it out.
        Assert.Contains("Count of named objects: 1", listing);
    }

    [Fact]
    public void LogOptionThatIsNoItemShowsAnErrorBox()
    {
        TestHost.Register();
        // LOG_LOUD is not one of the log option's enumeration items, so the stub's setter throws
        // and the error box names the value.
        new CheckerExecutor().AddChecker(TestHost.CheckerId).SetParameter("LogOption", "LOG_LOUD");

        string errors = TestHost.Capture(() => TestHost.Validator().FindCheckerNode(0).Customize()).Error;

        Assert.Contains("[Error] Block Styler: ", errors);
        Assert.Contains("LOG_LOUD", errors);
    }

    [Fact]
    public void CheckerWithoutDialogPutsAStatusLine()
    {
        TestHost.Register();
        AllTypesChecker.EnsureRegistered();
        new CheckerExecutor().AddChecker("Tests_AllTypes");

        string errors = TestHost.Capture(() => TestHost.Validator().FindCheckerNode(0).Customize()).Error;

        Assert.Contains("Status: No user-specified customization dialog.", errors);
    }
}
