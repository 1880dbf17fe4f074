/*
 * Checks checker registration: the log that TestHost.Register captures from the error stream, and
 * that a second register call writes nothing there. A clashing class id must be reported on
 * standard output and leave the checker unregistered. It also checks how AddParameter treats a
 * repeated title and unsupported values.
 */
using System;
using CheckMate.Example;
using Xunit;

public class RegistrationTests
{
    /// <summary>
    /// Takes a class id that is defined already, so its registration fails.
    /// </summary>
    class DuplicateChecker : BaseChecker
    {
        /// <summary>
        /// Read after the clashing registration, where it is expected to remain false.
        /// </summary>
        public static bool IsRegistered;

        public DuplicateChecker()
        {
            // Reuses the id that TestHost.Register has already registered for ReportNamedObjects.
            ClassId = TestHost.CheckerId;
        }
    }

    [Fact]
    public void RegisterLogsEachCheckerOnceAndASecondCallRegistersNothing()
    {
        // TestHost caches the first registration log, so every test sees the same text.
        string log = TestHost.Register();

        Assert.Contains("Category:       Examples.NX Open", log);
        Assert.Contains("Display Name:   Report Named Objects (NX Open for C#)", log);
        Assert.Contains("Class Id:       " + TestHost.CheckerId, log);
        Assert.True(ReportNamedObjects.IsRegistered);
        // Error is the stream the registration log is read from, so empty text means nothing was
        // registered again.
        Assert.Equal("", TestHost.Capture(() => RegisterChecker.register(new string[0])).Error);
    }

    [Fact]
    public void FailedRegistrationWritesToTheListingWindowAndStaysUnregistered()
    {
        TestHost.Register();

        var (listing, log) = TestHost.Capture(() => new DuplicateChecker().Register());

        Assert.Contains(TestHost.CheckerId, listing);
        Assert.Equal("", log);
        Assert.False(DuplicateChecker.IsRegistered);
    }

    [Fact]
    public void AddParameterKeepsTheOrderAndRefusesUnsupportedValues()
    {
        ReportNamedObjects checker = new ReportNamedObjects();
        string[] titles = { "Disabled", "SaveInPart", "LogOption", "LogMessage", "ObjectName" };

        // A second parameter titled Disabled is expected to leave the five titles and their order
        // unchanged.
        checker.AddParameter("Disabled again", "Disabled", true);
        Assert.Equal(titles, checker.GetParameterTitles());

        // A float and a null are both refused, and the title list stays the same after each
        // failure.
        Assert.Throws<Exception>(() => checker.AddParameter("Float", "Float", 1.5f));
        Assert.Throws<Exception>(() => checker.AddParameter("Null", "Null", null));
        Assert.Equal(titles, checker.GetParameterTitles());
    }
}
