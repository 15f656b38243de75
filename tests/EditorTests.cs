[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.CatapultLanguageSkinKit.Tests;

using System;
using System.IO;
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

/// <summary>
/// Each test gets its own user data folder, no project and no prompt answer.
/// </summary>
public abstract class KitTest : IDisposable
{
	protected readonly string UserFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	protected KitTest()
	{
		Environment.SetEnvironmentVariable("TELTATRO_USER_DATA", UserFolder);
		UA.TestAnswer = null;
		TELTATRO.AppKit.Application.Shared.PrimaryEditor.CurrentProject = null;
	}

	public void Dispose()
	{
		if (Directory.Exists(UserFolder))
			Directory.Delete(UserFolder, true);
	}

	protected static IUrl CopyFactorySkin(string fileName)
	{
		IUrl url = CatapultProject.GetCustomLanguageSkinUrl(fileName);
		FileSystem.Shared.TryCopyFile(new Url("app:Factory/LanguageSkins/" + fileName), url);
		return url;
	}

	protected static CatapultLanguageSkinEditor Open(IUrl url)
	{
		Editor editor = CatapultLanguageSkinEditor.CreateEditor(url);
		editor.Open(url);
		return (CatapultLanguageSkinEditor)editor;
	}

	protected static LanguageSkinEntry Entry(CatapultLanguageSkinEditor editor, string selector, string property)
	{
		return editor.ViewModel.SkinOverrides.Cast<LanguageSkinEntry>().SingleOrDefault(x => x.SelectorString == selector && x.Property == property);
	}
}

public class EditorTests : KitTest
{
	[Fact]
	public void OpensACopiedFactorySkin()
	{
		CatapultLanguageSkinEditor editor = Open(CopyFactorySkin("de-de.langskin"));

		Assert.Equal("Suchen", Entry(editor, "Toolbar", "SearchLabel").Value);
		Assert.Equal("HTML5 Tripane, Print and Online", Entry(editor, "Toolbar", "SearchLabel").Title);
		Assert.Equal("E-Mail", Entry(editor, "Toolbar.Email", "EmailLabel").Value);
	}
}
