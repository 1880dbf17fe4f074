/*
 * Shows a Block Styler dialog that edits one checker's parameters. The constructor loads the
 * dialog layout and attaches callbacks, initialize_cb finds the blocks by id, dialogShown_cb fills
 * them from the checker's current values, and ok_cb writes the values back. The static Main
 * creates, shows and disposes one instance per call. Reads and writes go through
 * BaseChecker.GetParameter, so they need the node the checker holds during DoCustomize.
 */
using System;
using System.ComponentModel;
using CheckMate;
using NXOpen;
using NXOpen.BlockStyler;

public class ReportNamedObjects_Customization
{
    //class members
    private static Session theSession;
    /// <summary>
    /// Shared with the static Main, which uses it in its catch block; it is set only by the
    /// constructor.
    /// </summary>
    private static UI theUI;
    private string theDlxFileName;
    private BlockDialog theDialog;
    private NXOpen.BlockStyler.Label DisplayName;// Block type: Label
    private Toggle Disabled;// Block type: Toggle
    private Toggle SaveInPart;// Block type: Toggle
    private StringBlock ObjectName;// Block type: String
    private Enumeration LogOption;// Block type: Enumeration
    private StringBlock LogMessage;// Block type: String

    /// <summary>
    /// The text for the label block, supplied by the caller and applied in dialogShown_cb.
    /// </summary>
    private string displayName;
    private BaseChecker checker;

    public ReportNamedObjects_Customization(string displayName, BaseChecker checker)
    {
        try
        {
            this.displayName = displayName;
            this.checker = checker;
            theSession = NXOpen.Session.GetSession();
            theUI = UI.GetUI();
            // The block ids looked up in initialize_cb, and the block types they are cast to, must
            // match this layout.
            theDlxFileName = "ReportNamedObjects_Customization.dlx";
            theDialog = theUI.CreateDialog(theDlxFileName);
            theDialog.AddOkHandler(ok_cb);
            theDialog.AddUpdateHandler(update_cb);
            theDialog.AddInitializeHandler(initialize_cb);
            theDialog.AddDialogShownHandler(dialogShown_cb);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public static void Main(string displayName, BaseChecker checker)
    {
        ReportNamedObjects_Customization theCustomDialog = null;
        try
        {
            // Dispose runs in the finally block, so the dialog is released whether Show returns
            // normally or the constructor throws.
            theCustomDialog = new ReportNamedObjects_Customization(displayName, checker);
            theCustomDialog.Show();
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
        finally
        {
            if (theCustomDialog != null)
                theCustomDialog.Dispose();
        }
    }

    public static int GetUnloadOption(string arg)
    {
        return System.Convert.ToInt32(Session.LibraryUnloadOption.AtTermination);
    }

    public static void UnloadLibrary(string arg)
    {

    }

    public NXOpen.UIStyler.DialogResponse Show()
    {
        try
        {
            // Errors are shown in a message box instead of propagating, and the method returns 0
            // however the dialog was closed.
            theDialog.Show();
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
        return 0;

    }

    public void Dispose()
    {
        if (theDialog != null)
        {
            theDialog.Dispose();
            // Setting the field to null makes a second Dispose call do nothing.
            theDialog = null;
        }
    }

    /// <summary>
    /// Callback Name: initialize_cb
    /// </summary>
    public void initialize_cb()
    {
        try
        {
            // Stores the block references that dialogShown_cb and ok_cb use. A block whose type
            // differs from its cast throws, and the error is reported in a message box.
            theDialog.TopBlock.Cue = "Reports Named Objects (NX Open for C#)";
            DisplayName = (NXOpen.BlockStyler.Label)theDialog.TopBlock.FindBlock("DisplayName");
            Disabled = (Toggle)theDialog.TopBlock.FindBlock("Disabled");
            SaveInPart = (Toggle)theDialog.TopBlock.FindBlock("SaveInPart");
            ObjectName = (StringBlock)theDialog.TopBlock.FindBlock("ObjectName");
            LogOption = (Enumeration)theDialog.TopBlock.FindBlock("LogOption");
            LogMessage = (StringBlock)theDialog.TopBlock.FindBlock("LogMessage");
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
    }

    /// <summary>
    /// Callback Name: dialogShown_cb
    /// </summary>
    public void dialogShown_cb()
    {
        try
        {
            // Each control is loaded from the node's stored value. LogOption is set by its text,
            // so the stored string has to match one of the enumeration's items.
            DisplayName.Label = displayName;
            Disabled.Value = checker.GetParameter("Disabled").GetBooleanValue();
            SaveInPart.Value = checker.GetParameter("SaveInPart").GetBooleanValue();
            ObjectName.Value = checker.GetParameter("ObjectName").GetStringValue();
            LogOption.ValueAsString = checker.GetParameter("LogOption").GetStringValue();
            LogMessage.Value = checker.GetParameter("LogMessage").GetStringValue();
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
    }

    public int update_cb(UIBlock block)
    {
        try
        {
            if (block == DisplayName)
            {

            }
            else if (block == Disabled)
            {

            }
            else if (block == SaveInPart)
            {

            }
            else if (block == ObjectName)
            {
            }
            else if (block == LogOption)
            {
            }
            else if (block == LogMessage)
            {
            }
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
        return 0;
    }
    
    public int ok_cb()
    {
        int errorCode = 0;
        try
        {
            // Copies each control back into the node's parameters. If any step throws, the return
            // code becomes 1, and the writes done before the failure stay applied.
            checker.GetParameter("Disabled").SetBooleanValue(Disabled.Value);
            checker.GetParameter("SaveInPart").SetBooleanValue(SaveInPart.Value);
            checker.GetParameter("ObjectName").SetStringValue(ObjectName.Value);
            checker.GetParameter("LogOption").SetStringValue(LogOption.ValueAsString);
            checker.GetParameter("LogMessage").SetStringValue(LogMessage.Value);
        }
        catch (Exception ex)
        {
            errorCode = 1;
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
        return errorCode;
    }
    
    public PropertyList GetBlockProperties(string blockID)
    {
        PropertyList theProperties = null;
        try
        {
            // After showing the error, this returns null if the lookup throws.
            theProperties = theDialog.GetBlockProperties(blockID);
        }
        catch (Exception ex)
        {
            theUI.NXMessageBox.Show("Block Styler", NXMessageBox.DialogType.Error, ex.ToString());
        }
        return theProperties;
    }
}
