namespace TELTATRO.CatapultLanguageSkinKit.Example;

using System;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

/// <summary>
/// The host's part: sets the current project, then opens a skin file as File > Open does, or runs
/// the Manage Language Skins dialog and opens what it routes here. The editor's WPF view cannot
/// load here, so each opened editor is printed.
/// </summary>
public class Program : IResponder
{
	[STAThread]
	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] != "-")
			TELTATRO.AppKit.Application.Shared.PrimaryEditor.CurrentProject = new CatapultProject(args[0]);
		if (args.Length > 1)
		{
			OpenFile(new Url(args[1]));
			return;
		}
		using (ManageLangaugeSkinsDialog dialog = new ManageLangaugeSkinsDialog())
			dialog.Run(new Program());
	}

	public bool OnCommand(object sender, Command command)
	{
		FileOpenThisFileCommand open = command as FileOpenThisFileCommand;
		if (open == null)
			return false;
		OpenFile(open.Url);
		return true;
	}

	private static void OpenFile(IUrl url)
	{
		Editor editor = CatapultLanguageSkinEditor.CreateEditor(url);
		if (editor == null)
		{
			Console.WriteLine("No editor takes {0}", url.ToFileSystemPath());
			return;
		}
		editor.Open(url);
		Console.WriteLine("{0}: {1}", editor.TypeLabel, editor.ComputeTitleFile());
		foreach (LanguageSkinEntry entry in ((CatapultLanguageSkinEditor)editor).ViewModel.SkinOverrides)
			Console.WriteLine("\t{0} | {1} | {2} = {3}", entry.Title, entry.Name, entry.Property, entry.Value);
	}
}
