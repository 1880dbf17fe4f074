/*
 * Stand-in for the CAD host's NXOpen API (namespace NXOpen.Validate), not the host itself: only
 * the members that src/ calls. The validation manager keeps checker definitions by class id; the
 * one validator "Check-Mate" queues part and checker nodes and runs them in Commit, writing each
 * node's logger to a log file per part when the options ask for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NXOpen.Validate
{
    public class RuleManager
    {
        public enum RuleType
        {
            Boolean,
            Integer,
            Number,
            String,
            Point,
            Vector,
            Tag
        }
    }

    public class Parameter
    {
        private readonly bool isList;
        private object value;
        internal readonly string Label;

        internal Parameter(string title, RuleManager.RuleType type, bool isList, object value, string label)
        {
            Title = title;
            Type = type;
            this.isList = isList;
            this.value = value;
            Label = label;
        }

        public string Title { get; }
        public RuleManager.RuleType Type { get; }

        public bool IsList()
        {
            return isList;
        }

        private T Get<T>(RuleManager.RuleType type, bool list)
        {
            Check(type, list);
            return (T)value;
        }

        private void Set(RuleManager.RuleType type, bool list, object newValue)
        {
            Check(type, list);
            value = newValue;
        }

        private void Check(RuleManager.RuleType type, bool list)
        {
            if (type != Type || list != isList)
            {
                throw new NXException(string.Format("The parameter '{0}' is not of type {1}{2}.", Title, type, list ? " list" : ""));
            }
        }

        public bool GetBooleanValue() { return Get<bool>(RuleManager.RuleType.Boolean, false); }
        public bool[] GetBooleanValues() { return Get<bool[]>(RuleManager.RuleType.Boolean, true); }
        public int GetIntValue() { return Get<int>(RuleManager.RuleType.Integer, false); }
        public int[] GetIntValues() { return Get<int[]>(RuleManager.RuleType.Integer, true); }
        public double GetDoubleValue() { return Get<double>(RuleManager.RuleType.Number, false); }
        public double[] GetDoubleValues() { return Get<double[]>(RuleManager.RuleType.Number, true); }
        public string GetStringValue() { return Get<string>(RuleManager.RuleType.String, false); }
        public string[] GetStringValues() { return Get<string[]>(RuleManager.RuleType.String, true); }
        public Point3d GetPoint3dValue() { return Get<Point3d>(RuleManager.RuleType.Point, false); }
        public Point3d[] GetPoint3dValues() { return Get<Point3d[]>(RuleManager.RuleType.Point, true); }
        public Vector3d GetVector3dValue() { return Get<Vector3d>(RuleManager.RuleType.Vector, false); }
        public Vector3d[] GetVector3dValues() { return Get<Vector3d[]>(RuleManager.RuleType.Vector, true); }
        public NXObject GetNXObjectValue() { return Get<NXObject>(RuleManager.RuleType.Tag, false); }
        public NXObject[] GetNXObjectValues() { return Get<NXObject[]>(RuleManager.RuleType.Tag, true); }
        public void SetBooleanValue(bool newValue) { Set(RuleManager.RuleType.Boolean, false, newValue); }
        public void SetStringValue(string newValue) { Set(RuleManager.RuleType.String, false, newValue); }

        internal Parameter Copy()
        {
            Array values = value as Array;
            return new Parameter(Title, Type, isList, values != null ? values.Clone() : value, Label);
        }
    }

    public class ValidationManager
    {
        public class ParameterOptions
        {
            public string Label;
            public string Group;
            public bool Modifiable;
        }

        internal readonly Dictionary<string, CheckerDefinition> Definitions = new Dictionary<string, CheckerDefinition>();
        private readonly Validator validator = new Validator();

        private static Parameter Define(string title, RuleManager.RuleType type, bool isList, object value, ParameterOptions options)
        {
            return new Parameter(title, type, isList, value, options.Label);
        }

        public Parameter DefineParameter(string title, int value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Integer, false, value, options); }
        public Parameter DefineParameter(string title, int[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Integer, true, value, options); }
        public Parameter DefineParameter(string title, bool value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Boolean, false, value, options); }
        public Parameter DefineParameter(string title, bool[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Boolean, true, value, options); }
        public Parameter DefineParameter(string title, double value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Number, false, value, options); }
        public Parameter DefineParameter(string title, double[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Number, true, value, options); }
        public Parameter DefineParameter(string title, string value, ParameterOptions options) { return Define(title, RuleManager.RuleType.String, false, value, options); }
        public Parameter DefineParameter(string title, string[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.String, true, value, options); }
        public Parameter DefineParameter(string title, Point3d value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Point, false, value, options); }
        public Parameter DefineParameter(string title, Point3d[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Point, true, value, options); }
        public Parameter DefineParameter(string title, Vector3d value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Vector, false, value, options); }
        public Parameter DefineParameter(string title, Vector3d[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Vector, true, value, options); }
        public Parameter DefineNXObjectParameter(string title, NXObject value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Tag, false, value, options); }
        public Parameter DefineNXObjectParameters(string title, NXObject[] value, ParameterOptions options) { return Define(title, RuleManager.RuleType.Tag, true, value, options); }

        public CheckerDefinition CreateCheckerDefinition(string classId, string displayName, string category, Parameter[] parameters, CheckerDefinition.Handler check)
        {
            if (Definitions.ContainsKey(classId))
            {
                throw new NXException(string.Format("The checker '{0}' is defined already.", classId));
            }
            CheckerDefinition definition = new CheckerDefinition(classId, displayName, parameters, check, new IntPtr(Definitions.Count + 1));
            Definitions.Add(classId, definition);
            return definition;
        }

        public void FindValidator(string name, out Validator[] validators)
        {
            validators = name == "Check-Mate" ? new[] { validator } : new Validator[0];
        }
    }

    public class CheckerDefinition
    {
        public delegate void Handler(CheckerNode checkerNode);

        internal readonly string ClassId;
        internal readonly string DisplayName;
        internal readonly Parameter[] Parameters;
        internal readonly Handler Check;
        internal Handler Customization;
        internal Handler Documentation;

        internal CheckerDefinition(string classId, string displayName, Parameter[] parameters, Handler check, IntPtr handle)
        {
            ClassId = classId;
            DisplayName = displayName;
            Parameters = parameters;
            Check = check;
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void SetCustomizationHandler(Handler handler)
        {
            Customization = handler;
        }

        public void SetDocumentationHandler(Handler handler)
        {
            Documentation = handler;
        }
    }

    public class Logger
    {
        internal readonly List<string> Entries = new List<string>();

        public void LogNXObject(Validation.Result result, NXObject obj)
        {
            Entries.Add(string.Format("{0}: {1} {2}", result, obj.Tag, obj.Name));
        }

        public void LogResult(Validation.Result result, string text)
        {
            Entries.Add(string.Format("{0}:\n{1}", result, text));
        }
    }

    public class CheckerNode
    {
        internal readonly CheckerDefinition Definition;
        private readonly Parameter[] parameters;
        private readonly Logger logger = new Logger();

        internal CheckerNode(CheckerDefinition definition)
        {
            Definition = definition;
            parameters = definition.Parameters.Select(parameter => parameter.Copy()).ToArray();
        }

        public Parameter GetParameter(string title)
        {
            return parameters.FirstOrDefault(parameter => parameter.Title == title);
        }

        public Logger AskLogger()
        {
            return logger;
        }

        /// <summary>
        /// What the host does when the user customizes the node: calls the definition's
        /// customization handler, if it has one.
        /// </summary>
        public void Customize()
        {
            if (Definition.Customization != null)
            {
                Definition.Customization(this);
            }
        }
    }

    public class PartNode
    {
        internal string Path;
        internal Part Part;
    }

    public class ValidatorOptions
    {
        public enum SaveModeTypes
        {
            NotSave
        }

        public enum LogModeTypes
        {
            Overwrite,
            Append
        }

        public bool SkipChecking { get; set; }
        public bool SkipCheckingDontLoadPart { get; set; }
        public SaveModeTypes SaveResultInTeamcenter { get; set; }
        public SaveModeTypes SavePartFile { get; set; }
        public bool SaveResultInPart { get; set; }
        public bool GenerateLogFile { get; set; }
        public string LogFileDirectory { get; set; } = "";
        public LogModeTypes LogFileMode { get; set; }
    }

    public class Validator
    {
        private readonly List<PartNode> partNodes = new List<PartNode>();
        private readonly List<CheckerNode> checkerNodes = new List<CheckerNode>();

        public ValidatorOptions ValidatorOptions { get; } = new ValidatorOptions();

        public void ClearPartNodes()
        {
            partNodes.Clear();
        }

        public void ClearCheckerNodes()
        {
            checkerNodes.Clear();
        }

        public void AppendPartNode(string partPath)
        {
            partNodes.Add(new PartNode { Path = partPath });
        }

        public void AppendPartNode(Part part)
        {
            partNodes.Add(new PartNode { Path = part.Name, Part = part });
        }

        public void AppendCheckerNode(string classId)
        {
            CheckerDefinition definition;
            if (!Session.GetSession().ValidationManager.Definitions.TryGetValue(classId, out definition))
            {
                throw new NXException("Unknown checker.");
            }
            checkerNodes.Add(new CheckerNode(definition));
        }

        public void GetPartNodes(out PartNode[] nodes)
        {
            nodes = partNodes.ToArray();
        }

        public void GetCheckerNodes(out CheckerNode[] nodes)
        {
            nodes = checkerNodes.ToArray();
        }

        public CheckerNode FindCheckerNode(int index)
        {
            return checkerNodes[index];
        }

        /// <summary>
        /// Loads each part as the work part and runs every checker node on it.
        /// </summary>
        public void Commit()
        {
            // Only GenerateLogFile, LogFileDirectory and LogFileMode are read in this stub;
            // SkipChecking, SkipCheckingDontLoadPart, SaveResultInPart and the save modes change
            // nothing here, unlike the host's validator, which applies them.
            PartCollection parts = Session.GetSession().Parts;
            foreach (PartNode partNode in partNodes)
            {
                parts.Work = partNode.Part ?? parts.Open(partNode.Path);
                List<string> log = new List<string> { string.Format("Part: {0}", partNode.Path) };
                foreach (CheckerNode checkerNode in checkerNodes)
                {
                    Logger logger = checkerNode.AskLogger();
                    logger.Entries.Clear();
                    checkerNode.Definition.Check(checkerNode);
                    log.Add(string.Format("Checker: {0} ({1})", checkerNode.Definition.DisplayName, checkerNode.Definition.ClassId));
                    log.AddRange(logger.Entries);
                }
                if (ValidatorOptions.GenerateLogFile)
                {
                    WriteLog(partNode.Path, log);
                }
            }
        }

        private void WriteLog(string partPath, List<string> log)
        {
            string directory = Session.LocalPath(ValidatorOptions.LogFileDirectory);
            Directory.CreateDirectory(directory);
            string file = System.IO.Path.Combine(directory, System.IO.Path.GetFileNameWithoutExtension(Session.LocalPath(partPath)) + ".log");
            string text = string.Join("\n", log) + "\n\n";
            if (ValidatorOptions.LogFileMode == ValidatorOptions.LogModeTypes.Append)
            {
                File.AppendAllText(file, text);
            }
            else
            {
                File.WriteAllText(file, text);
            }
        }
    }
}
