/*
 * Stand-in for the CAD host's NXOpen API (namespaces NXOpen.BlockStyler and NXOpen.UIStyler, and
 * NXOpen.NXMessageBox), not the host itself: only the members that src/ calls. A dialog is built
 * from a layout file in the application folder, one block a line: id|type|label, and for an
 * Enumeration a fourth field with its items separated by commas. Show works as a console dialog:
 * it prints each block and reads its new value from standard input; message boxes go to
 * standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NXOpen
{
    public class NXMessageBox
    {
        public enum DialogType
        {
            Error
        }

        public void Show(string title, DialogType type, string message)
        {
            Console.Error.WriteLine(string.Format("[{0}] {1}: {2}", type, title, message));
        }
    }
}

namespace NXOpen.UIStyler
{
    /// <summary>
    /// The return type of a dialog's Show; the code returns 0.
    /// </summary>
    public enum DialogResponse
    {
    }
}

namespace NXOpen.BlockStyler
{
    public class UI
    {
        private static readonly UI theUI = new UI();

        public static UI GetUI()
        {
            return theUI;
        }

        public NXMessageBox NXMessageBox { get; } = new NXMessageBox();

        public BlockDialog CreateDialog(string dialogName)
        {
            string file = Path.Combine(AppContext.BaseDirectory, dialogName);
            if (!File.Exists(file))
            {
                throw new NXException(string.Format("Dialog file not found: {0}", file));
            }
            CompositeBlock top = new CompositeBlock();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() != "")
                {
                    top.Blocks.Add(UIBlock.Create(line.Split('|')));
                }
            }
            return new BlockDialog(top);
        }
    }

    public class PropertyList
    {
        internal UIBlock Block;
    }

    public abstract class UIBlock
    {
        internal string Id;

        public string Label { get; set; }

        /// <summary>
        /// The value as the console dialog shows and reads it; null for a block without a value.
        /// </summary>
        internal abstract string Text { get; set; }

        internal static UIBlock Create(string[] fields)
        {
            UIBlock block;
            switch (fields[1].Trim())
            {
                case "Label": block = new Label(); break;
                case "Toggle": block = new Toggle(); break;
                case "String": block = new StringBlock(); break;
                case "Enumeration": block = new Enumeration(fields[3].Split(',')); break;
                default: throw new NXException(string.Format("Unknown block type: {0}", fields[1]));
            }
            block.Id = fields[0].Trim();
            block.Label = fields[2].Trim();
            return block;
        }
    }

    public class Label : UIBlock
    {
        internal override string Text
        {
            get { return null; }
            set { }
        }
    }

    public class Toggle : UIBlock
    {
        public bool Value { get; set; }

        internal override string Text
        {
            get { return Value ? "true" : "false"; }
            set { Value = bool.Parse(value); }
        }
    }

    public class StringBlock : UIBlock
    {
        public string Value { get; set; } = "";

        internal override string Text
        {
            get { return Value; }
            set { Value = value; }
        }
    }

    public class Enumeration : UIBlock
    {
        private readonly string[] items;
        private string value;

        internal Enumeration(string[] items)
        {
            this.items = items;
            value = items[0];
        }

        public string ValueAsString
        {
            get { return value; }
            set
            {
                if (Array.IndexOf(items, value) < 0)
                {
                    throw new NXException(string.Format("'{0}' is not an item of {1}.", value, Id));
                }
                this.value = value;
            }
        }

        internal override string Text
        {
            get { return ValueAsString; }
            set { ValueAsString = value; }
        }
    }

    public class CompositeBlock
    {
        internal readonly List<UIBlock> Blocks = new List<UIBlock>();

        public string Cue { get; set; }

        public UIBlock FindBlock(string blockID)
        {
            UIBlock block = Blocks.Find(b => b.Id == blockID);
            if (block == null)
            {
                throw new NXException(string.Format("Unknown block: {0}", blockID));
            }
            return block;
        }
    }

    public class BlockDialog
    {
        public delegate int Ok();
        public delegate int Update(UIBlock block);
        public delegate void Initialize();
        public delegate void DialogShown();

        private Ok ok;
        private Update update;
        private Initialize initialize;
        private DialogShown dialogShown;

        internal BlockDialog(CompositeBlock topBlock)
        {
            TopBlock = topBlock;
        }

        public CompositeBlock TopBlock { get; }

        public void AddOkHandler(Ok handler) { ok = handler; }
        public void AddUpdateHandler(Update handler) { update = handler; }
        public void AddInitializeHandler(Initialize handler) { initialize = handler; }
        public void AddDialogShownHandler(DialogShown handler) { dialogShown = handler; }

        public PropertyList GetBlockProperties(string blockID)
        {
            return new PropertyList { Block = TopBlock.FindBlock(blockID) };
        }

        /// <summary>
        /// Prints each block with its value and reads a new value a line; an empty line or the
        /// end of input keeps the value. Changed blocks go to the update handler, then OK runs.
        /// </summary>
        public void Show()
        {
            initialize?.Invoke();
            dialogShown?.Invoke();
            Console.Out.WriteLine(TopBlock.Cue);
            foreach (UIBlock block in TopBlock.Blocks)
            {
                string value = block.Text;
                if (value == null)
                {
                    Console.Out.WriteLine(block.Label);
                    continue;
                }
                Console.Out.Write(string.Format("{0} [{1}]: ", block.Label, value));
                string line = Console.In.ReadLine();
                if (Console.IsInputRedirected)
                {
                    Console.Out.WriteLine(line);
                }
                if (!string.IsNullOrEmpty(line) && line != value)
                {
                    block.Text = line;
                    update?.Invoke(block);
                }
            }
            ok?.Invoke();
        }

        public void Dispose()
        {
            ok = null;
            update = null;
            initialize = null;
            dialogShown = null;
        }
    }
}
