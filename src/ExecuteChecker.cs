/*
 * Runs the sample checker from code. It resets the validator options, turns on appended log files,
 * then queues one part and the checker by its class id, sets string parameters, and commits the
 * run.
 */
using System;

/// <summary>
/// The example to demonstrate how to use check-mate checker programmatically (not by Check-Mate IDE).
/// </summary>
class ExecuteChecker
{
    public static void Main(string[] args)
    {
        // Prepare the parameters
        string groupName = "Group Name";

        // Init the validator options
        CheckerExecutor.InitValidatorOptions();
        // These are the options of the same validator that the executor below finds by the same
        // name, so they apply to its run.
        var validatorOptions = CheckerExecutor.GetValidatorOptions();
        validatorOptions.GenerateLogFile = true;
        validatorOptions.LogFileDirectory = "D:\\logs";
        validatorOptions.LogFileMode = NXOpen.Validate.ValidatorOptions.LogModeTypes.Append;

        // Create the executor
        new CheckerExecutor()
        // Add part nodes
        .AddPart("D:\\NamedObjects.prt")
        // Add checker nodes
        .AddChecker("Examples_NXOpenCS_ReportNamedObjects")
        // Set checker parameters
        .SetParameter("LogOption", "LOG_INFO")
        .SetParameter("LogMessage", groupName)
        // Give specific value of parameter
        .SetParameter("ObjectName", "Object")
        // Commit all the operations
        .Commit();
    }
}
