/*
 * Defines the abstract base for custom checkers. The constructor adds four common parameters,
 * derived constructors add more through AddParameter, and Register passes the collected
 * definitions to the validation manager together with the private wrappers _DoCheck, _DoCustomize
 * and _DoHelp. When the framework invokes a wrapper with a checker node, the wrapper stores that
 * node in m_checkerNode and then calls the virtual DoCheck, DoCustomize or DoHelp. GetParameter,
 * GetParameters and GetLogger read from that stored node, so they return null before the first
 * wrapper call. Registration depends on a public IsRegistered field that the subclass declares and
 * that is found by reflection, and RegisterAllCheckersInAssembly creates and registers an instance
 * of every subclass in an assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NXOpen;
using NXOpen.Validate;
using NXOpen.UF;
using NXOpen.Utilities;

/// <summary>
/// Base class of checkers.
/// </summary>
public abstract class BaseChecker
{
    // Members
    /// <summary>
    /// The checker node.
    /// </summary>
    private CheckerNode m_checkerNode = null;
    /// <summary>
    /// The class unique id of the checker.
    /// </summary>
    public string ClassId { get; set; } = "";
    /// <summary>
    /// The category of the checker.
    /// </summary>
    public string Category { get; set; } = "";
    /// <summary>
    /// The display name of the checker.
    /// </summary>
    public string DisplayName { get; set; } = "";
    /// <summary>
    /// The list of parameters of the checker.
    /// </summary>
    private List<Parameter> m_parameters = new List<Parameter>();

    // Constructor
    public BaseChecker()
    {
        // These four parameters are defined in this order for every checker. A derived constructor
        // runs after this one, so if it calls AddParameter with one of these titles, the entry is
        // replaced in place and keeps its position.
        AddParameter("disabled?", "Disabled", false);
        AddParameter("Save Log in Part", "SaveInPart", true);
        // The LogOption default must be a key of ResultTypes, because ReportNamedObjects.DoCheck
        // looks up the stored string in that dictionary with the indexer.
        AddParameter("Log Option", "LogOption", "LOG_INFO");
        AddParameter("Log Additional Message", "LogMessage", "");
    }

    // Functions


    /// <summary>
    /// Adds a new predefined parameter for the checker.
    /// </summary>
    public void AddParameter(string label, string parameterTitle, object parameterValue)
    {
        // Builds one parameter definition and records it in m_parameters, which Register later
        // passes to the validation manager as the checker's parameter set.
        ValidationManager theValidationManager = Session.GetSession().ValidationManager;
        Parameter parameter = null;

        ValidationManager.ParameterOptions options = new ValidationManager.ParameterOptions();
        options.Label = label;
        options.Group = "";
        options.Modifiable = true;

        // The runtime type of the boxed parameterValue selects the DefineParameter overload. For
        // example, passing true reaches the bool branch and "LOG_INFO" reaches the string branch.
        // A boxed float or long matches none of these tests, because "is double" and "is int" only
        // match those exact types.
        if (parameterValue is int)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (int)parameterValue, options);
        }
        else if (parameterValue is int[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (int[])parameterValue, options);
        }
        else if (parameterValue is bool)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (bool)parameterValue, options);
        }
        else if (parameterValue is bool[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (bool[])parameterValue, options);
        }
        else if (parameterValue is double)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (double)parameterValue, options);
        }
        else if (parameterValue is double[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (double[])parameterValue, options);
        }
        else if (parameterValue is string)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (string)parameterValue, options);
        }
        else if (parameterValue is string[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (string[])parameterValue, options);
        }
        else if (parameterValue is Point3d)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (Point3d)parameterValue, options);
        }
        else if (parameterValue is Point3d[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (Point3d[])parameterValue, options);
        }
        else if (parameterValue is Vector3d)
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (Vector3d)parameterValue, options);
        }
        else if (parameterValue is Vector3d[])
        {
            parameter = theValidationManager.DefineParameter(parameterTitle, (Vector3d[])parameterValue, options);
        }
        else
        {
            // Unsupported values, including null, throw here before the list is touched, so
            // m_parameters stays unchanged.
            throw new Exception("The type of parameterValue is not supported.");
        }

        // Check if there is a parameter with same parameterTitle
        int i = 0;
        // Titles are kept unique by a linear search. If no entry matches, the loop ends with i
        // equal to nParameters, and the later test appends instead of replacing.
        int nParameters = m_parameters.Count;
        for (i = 0; i < nParameters; i++)
        {
            if (parameterTitle == m_parameters[i].Title)
                break;
        }

        // If a parameter with same parameterTitle exists, replace it without
        // changing the order; else, add the parameter at the end of list
        if (i < nParameters)
            m_parameters[i] = parameter;
        else
            m_parameters.Add(parameter);
    }

    /// <summary>
    /// Adds a new predefined NXObject parameter for the checker.
    /// </summary>
    public void AddNXObjectParameter(string label, string parameterTitle, object parameterValue)
    {
        ValidationManager theValidationManager = Session.GetSession().ValidationManager;
        Parameter parameter = null;

        ValidationManager.ParameterOptions options = new ValidationManager.ParameterOptions();
        options.Label = label;
        options.Group = "";
        options.Modifiable = true;

        // An NXObject array goes to the plural definition. Any other value is cast to NXObject, so
        // a value of an unrelated type throws InvalidCastException, while null passes the cast and
        // reaches the single-object overload.
        if (parameterValue is NXObject[])
        {
            parameter = theValidationManager.DefineNXObjectParameters(parameterTitle, (NXObject[])parameterValue, options);
        }
        else
        {
            parameter = theValidationManager.DefineNXObjectParameter(parameterTitle, (NXObject)parameterValue, options);
        }

        // Check if there is a parameter with same parameterTitle
        int i = 0;
        // Uses the same replace-or-append rule as AddParameter, so an object parameter can replace
        // a value parameter that has the same title, and the reverse.
        int nParameters = m_parameters.Count;
        for (i = 0; i < nParameters; i++)
        {
            if (parameterTitle == m_parameters[i].Title)
                break;
        }

        // If a parameter with same parameterTitle exists, replace it without
        // changing the order; else, add the parameter at the end of list
        if (i < nParameters)
            m_parameters[i] = parameter;
        else
            m_parameters.Add(parameter);
    }

    /// <summary>
    /// Gets all parameter titles of the checker.
    /// </summary>
    /// <returns></returns>
    public string[] GetParameterTitles()
    {
        // Titles come from the definitions in insertion order and do not need a checker node, so
        // they are available right after construction.
        List<string> parameterTitles = new List<string>();
        foreach (Parameter parameter in m_parameters)
        {
            parameterTitles.Add(parameter.Title);
        }
        return parameterTitles.ToArray();
    }

    /// <summary>
    /// Gets the specific parameter of the checker.
    /// </summary>
    /// <param name="title"></param>
    /// <returns></returns>
    public Parameter GetParameter(string title)
    {
        // Values are read from the node that the framework last passed in, not from the
        // definitions in m_parameters. The result therefore reflects the settings of the current
        // run, and it is null until a wrapper has stored a node.
        if (m_checkerNode != null)
        {
            return m_checkerNode.GetParameter(title);
        }
        return null;
    }

    /// <summary>
    /// Gets all parameters of the checker.
    /// </summary>
    /// <returns></returns>
    public List<Parameter> GetParameters()
    {
        // Looks up each definition title on the current node, so the list has one entry per
        // definition in definition order. Every entry is null when no node has been set.
        List<Parameter> parameters = new List<Parameter>();
        foreach (string parameterTitle in GetParameterTitles())
        {
            parameters.Add(GetParameter(parameterTitle));
        }
        return parameters;
    }

    /// <summary>
    /// Gets the logger of the checker result.
    /// </summary>
    /// <returns></returns>
    public Logger GetLogger()
    {
        // Returns the logger of the stored node, so it is usable inside DoCheck overrides but
        // returns null before any wrapper call.
        if (m_checkerNode != null)
        {
            return m_checkerNode.AskLogger();
        }
        return null;
    }

    /// <summary>
    /// The function executed when doing the checking.
    /// </summary>
    /// <param name="checkerNode"></param>
    private void _DoCheck(CheckerNode checkerNode)
    {
        // Passed to CreateCheckerDefinition as the check callback. Storing the node before calling
        // DoCheck is what lets the override reach parameters and the logger. A null node is
        // ignored, and the previously stored node stays in place.
        if (checkerNode != null)
        {
            m_checkerNode = checkerNode;
            DoCheck();
        }
    }

    /// <summary>
    /// Empty by default; subclasses override it to do their checking during the framework callback.
    /// </summary>
    public virtual void DoCheck()
    {
    }

    /// <summary>
    /// Installed as the customization handler when Register is called with hasCustomization true.
    /// It hands over the node in the same way as _DoCheck, so a dialog opened from DoCustomize can
    /// read and write the node's parameters.
    /// </summary>
    private void _DoCustomize(CheckerNode checkerNode)
    {
        if (checkerNode != null)
        {
            m_checkerNode = checkerNode;
            DoCustomize();
        }
    }

    public virtual void DoCustomize()
    {
        // Without an override, customizing only shows this message in the status line.
        UFSession.GetUFSession().Ui.SetStatus("No user-specified customization dialog.");
    }

    /// <summary>
    /// Installed as the documentation handler when Register is called with hasHelp true, with the
    /// same node handoff as the other wrappers.
    /// </summary>
    private void _DoHelp(CheckerNode checkerNode)
    {
        if (checkerNode != null)
        {
            m_checkerNode = checkerNode;
            DoHelp();
        }
    }

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void DoHelp()
    {
    }

    public void SetRegistered(bool isRegistered)
    {
        // GetField with a name alone finds a public instance or static field declared on the
        // runtime type, such as the static field in ReportNamedObjects. For a static field the
        // instance argument is ignored, so the flag is shared by all instances of that type. A
        // type without the field is not marked.
        FieldInfo field = GetType().GetField("IsRegistered");
        if (field != null)
        {
            field.SetValue(this, isRegistered);
        }
    }

    private bool CanRegister()
    {
        // Registration is allowed only when the subclass declares an IsRegistered field and that
        // field is still false. A subclass without the field is never registered.
        FieldInfo field = GetType().GetField("IsRegistered");
        if (field == null || (bool)field.GetValue(this))
        {
            return false;
        }
        return true;
    }

    public void Register(bool hasCustomization = true, bool hasHelp = true)
    {
        if (CanRegister())
        {
            Session theSession = Session.GetSession();
            try
            {
                // The definition takes a snapshot array of m_parameters, so parameters added after
                // this call are not part of the registered definition.
                CheckerDefinition def = theSession.ValidationManager.CreateCheckerDefinition(ClassId, DisplayName, Category, m_parameters.ToArray(), _DoCheck);
                // A null definition or one with a zero handle counts as failure: nothing is logged
                // and IsRegistered stays false, so a later Register call can try again.
                if (def != null && def.Handle != IntPtr.Zero)
                {
                    if (hasCustomization)
                    {
                        def.SetCustomizationHandler(_DoCustomize);
                    }
                    if (hasHelp)
                    {
                        def.SetDocumentationHandler(_DoHelp);
                    }

                    theSession.LogFile.WriteLine("Successfully registered a Check-Mate checker:");
                    theSession.LogFile.WriteLine(string.Format("    Category:       {0}\n"
                                   + "    Display Name:   {1}\n"
                                   + "    Class Id:       {2}\n", Category, DisplayName, ClassId));

                    // Marking the type only after success makes later Register calls on any
                    // instance of it return early through CanRegister when the field is static.
                    SetRegistered(true);
                }
            }
            catch (NXException ex)
            {
                string errorMessage = ex.Message;
                // NX errors are written to the listing window, except for the message "Unknown
                // checker.", which is dropped silently. Exceptions of other types are not caught
                // here and propagate to the caller.
                if (errorMessage != "Unknown checker.")
                {
                    ListingWindow lw = theSession.ListingWindow;
                    if (!lw.IsOpen)
                    {
                        lw.Open();
                    }
                    lw.WriteLine(errorMessage + "\n");
                }
            }
        }
    }

    /// <summary>
    /// Registers all checkers in the given assembly.
    /// </summary>
    /// <param name="assembly"></param>
    public static void RegisterAllCheckersInAssembly(Assembly assembly)
    {
        // IsSubclassOf excludes BaseChecker itself. CreateInstance by full name uses the public
        // parameterless constructor, so each subclass's AddParameter calls run before Register. A
        // subclass without an IsRegistered field is still constructed but is not registered.
        foreach (Type type in assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(BaseChecker)))
            {
                BaseChecker obj = (BaseChecker)assembly.CreateInstance(type.FullName);
                obj.Register();
            }
        }
    }

    /// <summary>
    /// These overloads turn parameter values into text for PrintChecker. A bool becomes True or
    /// False, and an int uses default formatting.
    /// </summary>
    private static string format(bool val)
    {
        return string.Format("{0}", val ? "True" : "False");
    }

    private static string format(int val)
    {
        return string.Format("{0}", val);
    }

    private static string format(double val)
    {
        // A double is printed with six decimals, so 2.5 prints as 2.500000, with the decimal
        // separator taken from the current culture.
        return string.Format("{0:f6}", val);
    }

    private static string format(Point3d val)
    {
        // Doubled braces produce literal braces, so a point at (1, 2, 3) prints as Point{1.000000,
        // 2.000000, 3.000000}.
        return string.Format("Point{{{0:f6}, {1:f6}, {2:f6}}}", val.X, val.Y, val.Z);
    }

    private static string format(Vector3d val)
    {
        return string.Format("Vector{{{0:f6}, {1:f6}, {2:f6}}}", val.X, val.Y, val.Z);
    }

    private static string format(NXObject val)
    {
        // An object prints as its tag value, and null prints as an empty string.
        if (val != null)
            return string.Format("{0}", val.Tag);
        else
            return "";
    }

    private static string format(bool[] vals)
    {
        // The array overloads format each element with the matching scalar overload and join the
        // results inside brackets with ", ". For example, {true, false} prints as [True, False],
        // and an empty array prints as [].
        List<string> texts = new List<string>();
        foreach (bool val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(string[] vals)
    {
        // String elements are joined unchanged, without quotes.
        List<string> texts = new List<string>();
        foreach (string val in vals)
        {
            texts.Add(val);
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(int[] vals)
    {
        List<string> texts = new List<string>();
        foreach (int val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(double[] vals)
    {
        List<string> texts = new List<string>();
        foreach (double val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(Point3d[] vals)
    {
        List<string> texts = new List<string>();
        foreach (Point3d val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(Vector3d[] vals)
    {
        List<string> texts = new List<string>();
        foreach (Vector3d val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    private static string format(NXObject[] vals)
    {
        List<string> texts = new List<string>();
        foreach (NXObject val in vals)
        {
            texts.Add(format(val));
        }
        return "[" + string.Join(", ", texts.ToArray()) + "]";
    }

    public void PrintChecker()
    {
        // Values are read through GetParameters, so this must run after a wrapper has stored a
        // node; otherwise the entries are null and dereferencing them fails. Each parameter's list
        // flag and type select a getter and a format overload, and an unrecognised type prints as
        // [] or as an empty value.
        List<string> paramList = new List<string>();
        foreach (Parameter parameter in GetParameters())
        {
            object val = null;
            if (parameter.IsList())
            {
                if (parameter.Type == RuleManager.RuleType.Boolean)
                {
                    val = format(parameter.GetBooleanValues());
                }
                else if (parameter.Type == RuleManager.RuleType.String)
                {
                    val = format(parameter.GetStringValues());
                }
                else if (parameter.Type == RuleManager.RuleType.Integer)
                {
                    val = format(parameter.GetIntValues());
                }
                else if (parameter.Type == RuleManager.RuleType.Number)
                {
                    val = format(parameter.GetDoubleValues());
                }
                else if (parameter.Type == RuleManager.RuleType.Point)
                {
                    val = format(parameter.GetPoint3dValues());
                }
                else if (parameter.Type == RuleManager.RuleType.Vector)
                {
                    val = format(parameter.GetVector3dValues());
                }
                else if (parameter.Type == RuleManager.RuleType.Tag)
                {
                    val = format(parameter.GetNXObjectValues());
                }
                else
                {
                    val = "[]";
                }
            }
            else
            {
                if (parameter.Type == RuleManager.RuleType.Boolean)
                {
                    val = format(parameter.GetBooleanValue());
                }
                else if (parameter.Type == RuleManager.RuleType.String)
                {
                    // A single string is shown exactly as stored, without brackets or quotes.
                    val = parameter.GetStringValue();
                }
                else if (parameter.Type == RuleManager.RuleType.Integer)
                {
                    val = format(parameter.GetIntValue());
                }
                else if (parameter.Type == RuleManager.RuleType.Number)
                {
                    val = format(parameter.GetDoubleValue());
                }
                else if (parameter.Type == RuleManager.RuleType.Point)
                {
                    val = format(parameter.GetPoint3dValue());
                }
                else if (parameter.Type == RuleManager.RuleType.Vector)
                {
                    val = format(parameter.GetVector3dValue());
                }
                else if (parameter.Type == RuleManager.RuleType.Tag)
                {
                    val = format(parameter.GetNXObjectValue());
                }
                else
                {
                    val = "";
                }
            }
            paramList.Add(string.Format("{0} = {1}", parameter.Title, val));
        }
        ListingWindow lw = Session.GetSession().ListingWindow;
        if (!lw.IsOpen)
        {
            lw.Open();
        }
        // The parameter lines are joined with a newline plus eight spaces, so each one lines up
        // under the Parameters heading.
        lw.WriteLine(string.Format("Check-Mate Checker:\n\n"
                                   + "    Category: {0}\n"
                                   + "    Display Name: {1}\n"
                                   + "    Checker Id: {2}\n\n"
                                   + "    Parameters:\n"
                                   + "        {3}\n\n", 
            Category, DisplayName, ClassId, string.Join("\n        ", paramList.ToArray())));
    }

    /// <summary>
    /// Gets the Dictionary of result types, which will be used as the value of "LogOption" parameter of a checker.
    /// </summary>
    public static Dictionary<string, Validation.Result> ResultTypes { get; } = new Dictionary<string, Validation.Result>
    {
        { "LOG_PASS",      Validation.Result.Passed},
        { "LOG_INFO",      Validation.Result.InformationalMessage},
        { "LOG_WARNING",   Validation.Result.Warning},
        { "LOG_ERROR",     Validation.Result.Error},
        { "Unknown",       Validation.Result.Unknown},
        { "LOG_SKIP",      Validation.Result.Skipped}
    };

}
