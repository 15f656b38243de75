/*
 * Drives the language skin dialogs end to end against skin files in the application's Factory
 * folder and in the user data folder. Each test queues an action with WhenShown, then blocks in
 * Run until the modal dialog closes. The test passes itself as the caller, so every file the
 * dialog routes for opening arrives through OnCommand into _opened. An exception thrown while
 * driving the dialog is held in _failure and rethrown by Run after the modal loop returns.
 * UA.TestAnswer stands in for the user's answer to alerts.
 */
namespace TELTATRO.CatapultLanguageSkinKit.Tests;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

/// <summary>
/// The dialogs run modally under Xvfb; a timer drives each one once it is shown, through its grid
/// and buttons.
/// </summary>
public class DialogTests : KitTest, IResponder
{
	/// <summary>
	/// Each URL routed through OnCommand, in arrival order; the tests inspect it only after Run
	/// returns.
	/// </summary>
	private readonly List<IUrl> _opened = new List<IUrl>();
	private Exception _failure;

	public bool OnCommand(object sender, Command command)
	{
		// Every command that reaches the test is taken to be a file-open, and returning true
		// reports it as handled.
		_opened.Add(((FileOpenThisFileCommand)command).Url);
		return true;
	}

	private void WhenShown<T>(Action<T> act) where T : Form
	{
		// A WinForms timer ticks on the UI thread inside the modal loop, so it polls every 50 ms;
		// ticks before a visible form of type T exists simply return.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			T form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
			if (form == null)
				return;
			// The timer is disposed before acting, so the action runs once even if it shows a
			// nested dialog that keeps the message loop pumping.
			timer.Dispose();
			try
			{
				act(form);
			}
			catch (Exception failure)
			{
				// An exception cannot leave the Tick handler for the test method, so it is stored
				// for Run to rethrow.
				_failure = failure;
			}
			// The form is closed if the action left it open, so the ShowDialog inside Run returns
			// instead of waiting.
			if (form.Visible)
				form.Close();
		};
		timer.Start();
	}

	private DialogResult Run(Dialog dialog)
	{
		DialogResult result = dialog.Run(this);
		if (_failure != null)
			throw new Exception("Driving the dialog failed", _failure);
		return result;
	}

	private static DataGridView Grid(Form form)
	{
		// The grid is found by control name, so it must be a direct child control named mCurrent.
		return (DataGridView)form.Controls["mCurrent"];
	}

	private static void Select(Form form, params int[] rows)
	{
		Grid(form).ClearSelection();
		foreach (int row in rows)
			Grid(form).Rows[row].Selected = true;
		// Raising Idle runs the dialog's OnUpdateUI at once, so button Enabled states match the
		// new selection before the test reads them.
		System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
	}

	private static Button Button(Form form, string name)
	{
		return (Button)form.Controls[name];
	}

	// Rows by full language name: English (United States), French (France), German (Germany),
	// Japanese (Japan); English and German have factory skins.

	[Fact]
	public void OpeningAFactorySkinMakesAndOpensAUserDefinedCopy()
	{
		UA.TestAnswer = DialogResult.OK;
		WhenShown<ManageLangaugeSkinsDialog>(d =>
		{
			Assert.Equal(new object[] { "English (United States)", "French (France)", "German (Germany)", "Japanese (Japan)" }, Grid(d).Rows.Cast<DataGridViewRow>().Select(x => x.Cells[0].Value));
			// German has a factory skin and no copy yet, so its row is bold. French has no file,
			// so its cell font stays null and its Path is empty.
			Assert.True(Grid(d).Rows[2].Cells[0].Style.Font.Bold);
			Assert.Null(Grid(d).Rows[1].Cells[0].Style.Font);
			Assert.Equal(new Url("app:Factory/LanguageSkins/de-de.langskin").ToFileSystemPath(), Grid(d).Rows[2].Cells["Path"].Value);
			Assert.Equal("", Grid(d).Rows[1].Cells["Path"].Value);
			Select(d, 2);
			// Remove stays disabled while only a factory row is selected.
			Assert.False(Button(d, "mRemove").Enabled);
			Button(d, "mOpen").PerformClick();
		});

		Assert.Equal(DialogResult.OK, Run(new ManageLangaugeSkinsDialog()));

		// Opening a factory row copies the skin into the user data LanguageSkins folder and routes
		// that copy, not the factory file.
		IUrl copy = Assert.Single(_opened);
		Assert.Equal(CatapultProject.GetCustomLanguageSkinUrl("de-de.langskin").ToFileSystemPath(), copy.ToFileSystemPath());
		Assert.True(copy.DoesFileExist());
	}

	[Fact]
	public void RemoveRecyclesOnlyTheSelectedUserDefinedSkins()
	{
		Environment.SetEnvironmentVariable("TELTATRO_BRAND", "RoboHelp");
		IUrl copy = CopyFactorySkin("de-de.langskin");
		UA.TestAnswer = DialogResult.OK;
		WhenShown<ManageLangaugeSkinsDialog>(d =>
		{
			Assert.StartsWith("Language Skins below", d.Controls["mLabel"].Text);
			Assert.True(Grid(d).Rows[2].Cells[0].Style.Font.Italic);
			Assert.Equal(copy.ToFileSystemPath(), Grid(d).Rows[2].Cells["Path"].Value);
			// Row 0 is the factory English skin and row 2 is the user-defined German copy. Remove
			// recycles only the copy, after which row 2 falls back to the factory skin and turns
			// bold.
			Select(d, 0, 2);
			Button(d, "mRemove").PerformClick();
			Assert.True(Grid(d).Rows[2].Cells[0].Style.Font.Bold);
		});

		Run(new ManageLangaugeSkinsDialog());

		Assert.False(copy.DoesFileExist());
		// The recycled file lands in a timestamped subfolder of Recycle Bin, so the search is
		// recursive.
		Assert.Single(Directory.GetFiles(Path.Combine(UserFolder, "Recycle Bin"), "de-de.langskin", SearchOption.AllDirectories));
		Assert.True(new Url("app:Factory/LanguageSkins/en-us.langskin").DoesFileExist());
	}

	[Fact]
	public void OpeningAFactoryRowLeavesAnExistingCopyAlone()
	{
		IUrl copy = CatapultProject.GetCustomLanguageSkinUrl("de-de.langskin");
		WhenShown<ManageLangaugeSkinsDialog>(d =>
		{
			// The copy is written after the dialog has listed German as factory. Opening must find
			// the existing file and keep its content rather than copy over it.
			WriteFile("LanguageSkins/de-de.langskin", "<Stylesheet />");
			Select(d, 2);
			Button(d, "mOpen").PerformClick();
		});

		Run(new ManageLangaugeSkinsDialog());

		Assert.Equal(copy.ToFileSystemPath(), Assert.Single(_opened).ToFileSystemPath());
		Assert.Equal("<Stylesheet />", File.ReadAllText(copy.ToFileSystemPath()));
	}

	[Fact]
	public void CancellingTheTemplateForALanguageWithoutFileCreatesNothing()
	{
		WhenShown<ManageLangaugeSkinsDialog>(d =>
		{
			// This is queued before Open so that the timer cancels the template chooser, which
			// appears for French because it has no file. The manage dialog must still be open
			// afterwards.
			WhenShown<SelectTemplateLangaugeSkinDialog>(t => Button(t, "mCancel").PerformClick());
			Select(d, 1);
			Button(d, "mOpen").PerformClick();
			Assert.True(d.Visible);
		});

		Run(new ManageLangaugeSkinsDialog());

		Assert.Empty(_opened);
		Assert.False(CatapultProject.GetCustomLanguageSkinUrl("fr-fr.langskin").DoesFileExist());
	}

	[Fact]
	public void SelectTemplateReturnsTheDoubleClickedFactorySkin()
	{
		SelectTemplateLangaugeSkinDialog dialog = new SelectTemplateLangaugeSkinDialog();
		WhenShown<SelectTemplateLangaugeSkinDialog>(t =>
		{
			Assert.Equal(new object[] { "German (Germany)", "English (United States)" }, Grid(t).Rows.Cast<DataGridViewRow>().Select(x => x.Cells[0].Value));
			Select(t, 1);
			// OnCellContentDoubleClick is protected, so reflection raises the double-click on row
			// 1 as a user would. That accepts the dialog with the English skin selected.
			typeof(DataGridView).GetMethod("OnCellContentDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Grid(t), new object[] { new DataGridViewCellEventArgs(0, 1) });
		});

		Assert.Equal(DialogResult.OK, Run(dialog));
		Assert.Equal("en-us.langskin", dialog.SelectedUrl.GetFileName());
	}
}
