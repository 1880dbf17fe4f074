/*
 * A sample checker that finds live objects with a given name and reports them. The constructor
 * sets the checker's identity and adds an ObjectName parameter. DoCheck scans for the name, logs
 * each hit and a summary through the checker's logger, and then prints the checker and its result
 * in the listing window. DoCustomize opens the settings dialog on this instance. The static
 * IsRegistered field lets the reflection-based registration in BaseChecker succeed at most once
 * while the type is loaded.
 */
using System;
using System.Collections.Generic;
using NXOpen;
using NXOpen.Validate;
using NXOpen.UF;
using NXOpen.Utilities;

namespace CheckMate.Example
{
    class ReportNamedObjects : BaseChecker
    {
        // The IsRegistered member is defined so that Check-Mate Register can know whether a checker has been registered.
        public static bool IsRegistered;

        public ReportNamedObjects()
        {
            // This id is the one that ExecuteChecker passes to AddChecker to queue this checker.
            ClassId = "Examples_NXOpenCS_ReportNamedObjects";
            DisplayName = "Report Named Objects (NX Open for C#)";
            Category = "Examples.NX Open";

            // Additional parameters can be added here.
            AddParameter("Object Name", "ObjectName", "Object");
        }

        /// <summary>
        /// Checker defnition doing function
        /// </summary>
        public override void DoCheck()
        {
            Session theSession = Session.GetSession();
            UFObj ufObj = UFSession.GetUFSession().Obj;

            // Get parameters' values, flag, logger
            string objName = GetParameter("ObjectName").GetStringValue();
            string optionStr = GetParameter("LogOption").GetStringValue();
            // The LogOption string selects the result level for each found object. A value that is
            // not a key of ResultTypes throws KeyNotFoundException here, outside the try block, so
            // no result is logged.
            Validation.Result nodeResult = ResultTypes[optionStr];
            Logger logger = GetLogger();

            // Do the checking
            List<Tag> namedObjects = new List<Tag>(); // To save the objects found
            string resultText = "";  // The text of the result to be logged
            Tag tag = Tag.Null; // To save the result of UFObj.CycleByName
            try
            {
                // Cycling starts from Tag.Null and continues from the tag passed back in, and the
                // loop ends when Tag.Null comes back. For example, two matching objects give two
                // passes through the loop.
                ufObj.CycleByName(objName, ref tag);
                while (tag != Tag.Null)
                {
                    // Check if the object is alive
                    if (ufObj.AskStatus(tag) == UFConstants.UF_OBJ_ALIVE)
                    {
                        // Only objects whose status is alive are collected and logged; other
                        // matches are skipped, but the cycle still advances.
                        namedObjects.Add(tag);
                        logger.LogNXObject(nodeResult, (NXObject)NXObjectManager.Get(tag));
                    }
                    ufObj.CycleByName(objName, ref tag);
                }

                // Check if no named object found
                if (namedObjects.Count == 0)
                {
                    // When nothing matches, the overall result is Skipped regardless of LogOption.
                    nodeResult = Validation.Result.Skipped;
                }

                // Set the result text and log to the log file
                resultText = string.Format("        Found named objects: {0}\n"
                                         + "        Count of named objects: {1}\n"
                                         + "        Detailed Message: {2}\n"
                                         , string.Join(", ", namedObjects), namedObjects.Count, GetParameter("LogMessage").GetStringValue());
                // The summary lists the found tags joined with commas, their count, and the
                // LogMessage parameter text.
                logger.LogResult(nodeResult, resultText);
            }
            catch (Exception ex)
            {
                resultText = string.Format("        Exception: {0}\n", ex.Message);
                // A failure during the scan logs an Error with the exception message. Objects
                // already logged before the failure stay logged.
                logger.LogResult(Validation.Result.Error, resultText);
            }

            // Print the checker
            PrintChecker();

            // Print the checker result
            ListingWindow lw = theSession.ListingWindow;
            if (!lw.IsOpen)
            {
                lw.Open();
            }
            // This is written after PrintChecker's output, so the result follows the parameter
            // listing; after an exception it shows the exception text instead of the summary.
            lw.WriteLine(string.Format("    Checker Result:\n{0}\n", resultText));
        }

        /// <summary>
        /// Shows the customization dialog
        /// </summary>
        public override void DoCustomize()
        {
            // Passing this gives the dialog access to the node that _DoCustomize stored just
            // before this call.
            ReportNamedObjects_Customization.Main(DisplayName, this);
        }
    }
}
