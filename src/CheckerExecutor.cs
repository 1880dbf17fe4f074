/*
 * Builds and runs one validation batch on the first validator found under a fixed name. The
 * constructor takes that validator and clears its part and checker lists. The fluent AddPart,
 * AddChecker and SetParameter calls then fill the lists, and Commit runs the batch and clears them
 * again so the executor can be reused. SetParameter without an index relies on the count kept in
 * nCheckerNodes, so parameters must be set after the checker they belong to has been added. The
 * static option helpers look up the same validator and work without any executor instance.
 */
using System;
using NXOpen;
using NXOpen.Validate;

/// <summary>
/// The executor of checkers to execute, register, print checkers, etc.
/// </summary>
public sealed class CheckerExecutor
{
    // Members
    /// <summary>
    /// The unique Check-Mate validator.
    /// </summary>
    private Validator validator;
    /// <summary>
    /// Number of checker nodes.
    /// </summary>
    private int nCheckerNodes;

    // Constructor

    /// <summary>
    /// Creates the executor.
    /// </summary>
    public CheckerExecutor()
    {
        Validator[] validators;
        Session.GetSession().ValidationManager.FindValidator("Check-Mate", out validators);
        // Takes the first validator the lookup returns. If the lookup returns no validators, this
        // indexing throws.
        validator = validators[0];
        Init();
    }

    private void Init()
    {
        // Nodes live on the validator, not on this object, so any nodes left from an earlier batch
        // are cleared. The counter is reset to match the now-empty checker list.
        validator.ClearPartNodes();
        validator.ClearCheckerNodes();
        nCheckerNodes = 0;
    }

    public static ValidatorOptions GetValidatorOptions()
    {
        Validator[] validators;
        // Looks up the validator again instead of using an instance, so options can be set before
        // an executor exists, as ExecuteChecker does.
        Session.GetSession().ValidationManager.FindValidator("Check-Mate", out validators);
        return validators[0].ValidatorOptions;
    }

    public static void InitValidatorOptions()
    {
        ValidatorOptions options = GetValidatorOptions();
        // Turns off both skip settings and all saving of results and part files. Callers can
        // change single options afterwards through GetValidatorOptions.
        options.SkipChecking = false;
        options.SkipCheckingDontLoadPart = false;
        options.SaveResultInTeamcenter = ValidatorOptions.SaveModeTypes.NotSave;
        options.SavePartFile = ValidatorOptions.SaveModeTypes.NotSave;
        options.SaveResultInPart = false;
    }

    /// <summary>
    /// Adds a part into validator to be checked.
    /// </summary>
    /// <param name="partPath"></param>
    /// <param name="asDisplayPart"></param>
    /// <returns></returns>
    public CheckerExecutor AddPart(string partPath, bool asDisplayPart = false)
    {
        // With asDisplayPart, the file is first opened as the display part. In either case, the
        // path is queued as a part node and the executor is returned for chaining.
        if (asDisplayPart)
        {
            OpenPartDisplay(partPath);
        }
        validator.AppendPartNode(partPath);
        return this;
    }

    /// <summary>
    /// Adds the specific checker into validator.
    /// </summary>
    /// <param name="checkerId"></param>
    /// <returns></returns>
    public CheckerExecutor AddChecker(string checkerId)
    {
        // nCheckerNodes counts the appended nodes, so the last node's index is nCheckerNodes - 1.
        // For example, after two AddChecker calls, SetParameter without an index targets index 1.
        validator.AppendCheckerNode(checkerId);
        nCheckerNodes++;
        return this;
    }

    /// <summary>
    /// Sets value of the parameter with given title for the last added checker.
    /// </summary>
    /// <param name="parameterTitle"></param>
    /// <param name="parameterValue"></param>
    /// <returns></returns>
    public CheckerExecutor SetParameter(string parameterTitle, object parameterValue)
    {
        return SetParameter(parameterTitle, parameterValue, nCheckerNodes - 1);
    }

    /// <summary>
    /// Sets value of the parameter with given title for the specific checker with given checkerIndex.
    /// </summary>
    /// <param name="parameterTitle"></param>
    /// <param name="parameterValue"></param>
    /// <param name="checkerIndex"></param>
    /// <returns></returns>
    public CheckerExecutor SetParameter(string parameterTitle, object parameterValue, int checkerIndex)
    {
        CheckerNode[] checkerNodes;
        validator.GetCheckerNodes(out checkerNodes);
        // The index is checked against the validator's current node count, and a missing parameter
        // title throws instead of returning.
        if (checkerIndex >= checkerNodes.Length)
        {
            throw new Exception("The input parameter checkerIndex is wrong.");
        }
        CheckerNode checkerNode = validator.FindCheckerNode(checkerIndex);
        Parameter parameter = checkerNode.GetParameter(parameterTitle);
        if (parameter == null)
        {
            throw new Exception(string.Format("The checker parameter '{0}' does not exist.", parameterTitle));
        }
        // Only string values are written. A value of any other type leaves the parameter
        // unchanged, and the executor is still returned.
        if (parameterValue is string)
        {
            parameter.SetStringValue((string)parameterValue);
        }
        return this;
    }

    /// <summary>
    /// Commits all checkers with their parts to validator, i.e. checkers are executed.
    /// </summary>
    public void Commit()
    {
        PartNode[] partNodes;
        validator.GetPartNodes(out partNodes);
        // If no part was queued, the current work part is used instead.
        if (partNodes.Length == 0)
        {
            Part workPart = Session.GetSession().Parts.Work;
            if (workPart != null)
            {
                validator.AppendPartNode(workPart);
            }
        }

        validator.GetPartNodes(out partNodes);
        CheckerNode[] checkerNodes;
        validator.GetCheckerNodes(out checkerNodes);
        // If there is still no part, or no checker was added, Commit returns without running and
        // without clearing the queued nodes.
        if (partNodes.Length == 0 || checkerNodes.Length == 0)
        {
            return;
        }
        // Runs the queued checkers on the queued parts. Init then empties both lists and resets
        // the counter for a new batch.
        validator.Commit();

        Init();
    }

    /// <summary>
    /// Opens a part in display.
    /// </summary>
    /// <param name="filePath"></param>
    private static void OpenPartDisplay(string filePath)
    {
        Session theSession = Session.GetSession();
        PartLoadStatus status = null;
        try
        {
            // Replaces the current display part with the opened file. The load status is disposed
            // in the finally block whether or not the open throws.
            theSession.Parts.OpenActiveDisplay(filePath, DisplayPartOption.ReplaceExisting, out status);

            int nUnloaded = status.NumberUnloadedParts;
            for (int i = 0; i < nUnloaded; i++)
            {
                throw NXException.Create(status.GetStatus(i));
            }
        }
        finally
        {
            if (status != null)
            {
                status.Dispose();
            }
        }

        if (theSession.Parts.Work == null)
        {
            throw NXException.Create(3615032);
        }
    }
}
