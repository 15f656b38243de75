// Stand-in for the host application's TELTATRO.AppKit: editors, dialogs, user alerts, commands and
// component loading, only the members the kit (and example/, for the host's part) calls.
namespace TELTATRO.AppKit;

using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.CommonInterfacesKit;

public class Command
{
}

public class FileOpenThisFileCommand : Command
{
	public FileOpenThisFileCommand(IUrl url)
	{
		Url = url;
	}

	public IUrl Url { get; }
}

public interface IResponder
{
	bool OnCommand(object sender, Command command);
}

public static class CommandRouter
{
	public static bool TryInvoke(IResponder responder, object sender, Command command)
	{
		return responder != null && responder.OnCommand(sender, command);
	}
}

public static class ComponentLoader
{
	/// <summary>
	/// Loads the assembly file and calls the constructor that takes ctorTypes; null on any failure.
	/// </summary>
	public static object TryLoadComponent(IUrl url, string typeName, Type[] ctorTypes, object[] args)
	{
		try
		{
			return Assembly.LoadFrom(url.ToFileSystemPath()).GetType(typeName, true).GetConstructor(ctorTypes).Invoke(args);
		}
		catch (Exception)
		{
			return null;
		}
	}
}

public static class SharedStrings
{
	public static string DialogOK
	{
		get { return "OK"; }
	}

	public static string DialogCancel
	{
		get { return "Cancel"; }
	}
}

/// <summary>
/// The host's user alerts: real message boxes, unless a test has set TestAnswer.
/// </summary>
public class UA
{
	public static DialogResult? TestAnswer;

	private string _text;

	public void Format(string text, params object[] args)
	{
		_text = string.Format(text, args);
	}

	private static DialogResult Ask(string text, MessageBoxButtons buttons)
	{
		return TestAnswer ?? MessageBox.Show(text, System.Windows.Forms.Application.ProductName, buttons);
	}

	public void ConfirmOK()
	{
		Ask(_text, MessageBoxButtons.OK);
	}

	public bool ConfirmOKCancel()
	{
		return Ask(_text, MessageBoxButtons.OKCancel) == DialogResult.OK;
	}

	public DialogResult ConfirmYesNoCancel(string text)
	{
		return Ask(text, MessageBoxButtons.YesNoCancel);
	}

	/// <summary>
	/// Moves the file into a new folder of the Recycle Bin folder under the user data folder.
	/// </summary>
	public bool TryRecycleFile(IUrl url)
	{
		try
		{
			string folder = Path.Combine(FileSystem.UserDataFolder, "Recycle Bin", DateTime.Now.Ticks.ToString());
			Directory.CreateDirectory(folder);
			File.Move(url.ToFileSystemPath(), Path.Combine(folder, url.GetFileName()));
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}

public class RootEditor
{
	public UA UA { get; } = new UA();

	/// <summary>
	/// Set by the host: the project open in the application.
	/// </summary>
	public object CurrentProject { get; set; }

	public object GetCurrentProject()
	{
		return CurrentProject;
	}
}

public class Application
{
	public static Application Shared { get; } = new Application();

	public RootEditor PrimaryEditor { get; } = new RootEditor();
}

public abstract class Editor
{
	public string HelpSystemCSHID { get; protected set; }

	public virtual string RegistryRoot
	{
		get { return GetType().Name; }
	}

	public abstract string TypeLabel { get; }

	public abstract IPaneView PaneView { get; }

	public IUrl StartUpUrl { get; private set; }

	public IUrl CurrentUrl { get; private set; }

	public IOperationManager OperationManager { get; protected set; }

	public RootEditor RootEditor
	{
		get { return Application.Shared.PrimaryEditor; }
	}

	public virtual string ComputeTitleFile()
	{
		return TypeLabel;
	}

	public virtual void Init()
	{
	}

	public abstract bool SaveTo(IUrl url);

	public abstract bool Opens(string openAs);

	protected virtual void OnOpened()
	{
	}

	protected virtual void OnReopened(IUrl url)
	{
	}

	/// <summary>
	/// The host's open: the editor starts from the URL, then shows it.
	/// </summary>
	public void Open(IUrl url)
	{
		StartUpUrl = url;
		Init();
		CurrentUrl = url;
		OnOpened();
	}

	public void Reopen(IUrl url)
	{
		OnReopened(url);
	}

	public bool Save()
	{
		return SaveTo(CurrentUrl);
	}
}

/// <summary>
/// The host's dialog: strings and contents are set on load, every button click goes to
/// OnControlClicked, and OnUpdateUI runs when the application is idle.
/// </summary>
public class Dialog : Form
{
	public string HelpSystemCSHID { get; protected set; }

	public object Caller { get; private set; }

	public UA UA
	{
		get { return Application.Shared.PrimaryEditor.UA; }
	}

	public DialogResult Run(object caller)
	{
		Caller = caller;
		return ShowDialog(caller as IWin32Window);
	}

	public virtual void InitLocalizedStrings()
	{
	}

	protected virtual void OnDialogInit(EventArgs e)
	{
	}

	protected virtual void OnDialogActivated(EventArgs e)
	{
	}

	protected virtual bool OnControlClicked(Control c)
	{
		if (c == AcceptButton)
			CloseDialog(DialogResult.OK);
		else if (c == CancelButton)
			CloseDialog(DialogResult.Cancel);
		else
			return false;
		return true;
	}

	protected virtual void OnUpdateUI(Control c)
	{
	}

	protected virtual void OnSelectedIndexChanged(Control c)
	{
	}

	public void ClearList(DataGridView grid)
	{
		grid.Rows.Clear();
	}

	public DataGridViewRow AddRow(DataGridView grid, params object[] values)
	{
		return grid.Rows[grid.Rows.Add(values)];
	}

	public void CloseDialog(DialogResult result)
	{
		DialogResult = result;
		Close();
	}

	protected override void OnLoad(EventArgs e)
	{
		foreach (Button button in Controls.OfType<Button>())
			button.Click += (sender, args) => OnControlClicked(button);
		InitLocalizedStrings();
		OnDialogInit(e);
		System.Windows.Forms.Application.Idle += OnIdle;
		base.OnLoad(e);
	}

	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		OnDialogActivated(e);
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		System.Windows.Forms.Application.Idle -= OnIdle;
		base.OnFormClosed(e);
	}

	private void OnIdle(object sender, EventArgs e)
	{
		OnUpdateUI(null);
	}
}

/// <summary>
/// The host's grid: the designer's settings are plain properties here.
/// </summary>
public class CustomDataGridView : DataGridView
{
	public bool AutoSelectOnRightClick { get; set; }

	public Color BorderColor { get; set; }

	public bool RemoveSelectedRowsOnDelete { get; set; }

	public bool SyncXml { get; set; }

	public string SyncXmlChild { get; set; }

	public string SyncXmlRoot { get; set; }

	/// <summary>
	/// A last, empty column that takes the width left over.
	/// </summary>
	public void AddFillerColumn()
	{
		Columns.Add(new DataGridViewTextBoxColumn { AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, ReadOnly = true });
	}

	public void BeginLoad()
	{
		SuspendLayout();
	}

	public void EndLoad()
	{
		ResumeLayout();
	}
}
