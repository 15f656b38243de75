/*
 * Tests for a language skin editor. A shared base class gives each test a temporary user data
 * folder, clears the brand variable and the current project, and answers prompts Cancel. Tests
 * then either copy a factory skin or write their own XML, open it through CreateEditor and then
 * Open, and check the view model entries and the XML on disk. Environment variables, UA.TestAnswer
 * and the shared application's current project are process-wide, so the tests are run one at a
 * time.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.CatapultLanguageSkinKit.Tests;

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;
using Xunit;

/// <summary>
/// Each test gets its own user data folder and no project; prompts are answered Cancel unless the
/// test answers otherwise, so no real message box waits.
/// </summary>
public abstract class KitTest : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh random folder name under
	/// the temp path.
	/// </summary>
	protected readonly string UserFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	protected KitTest()
	{
		// These variables belong to the whole process, which is why the assembly turns off test
		// parallelization.
		Environment.SetEnvironmentVariable("TELTATRO_USER_DATA", UserFolder);
		Environment.SetEnvironmentVariable("TELTATRO_BRAND", null);
		UA.TestAnswer = DialogResult.Cancel;
		// Some tests set a current project, so it is cleared here to keep one test's project from
		// leaking into the next.
		TELTATRO.AppKit.Application.Shared.PrimaryEditor.CurrentProject = null;
	}

	/// <summary>
	/// The folder is deleted recursively with everything the test wrote. The Exists check covers
	/// tests that never created it.
	/// </summary>
	public void Dispose()
	{
		if (Directory.Exists(UserFolder))
			Directory.Delete(UserFolder, true);
	}

	/// <summary>
	/// Returns the destination URL rather than the factory one, so the editor works on the copy.
	/// The bool result of TryCopyFile is not checked.
	/// </summary>
	protected static IUrl CopyFactorySkin(string fileName)
	{
		IUrl url = CatapultProject.GetCustomLanguageSkinUrl(fileName);
		FileSystem.Shared.TryCopyFile(new Url("app:Factory/LanguageSkins/" + fileName), url);
		return url;
	}

	/// <summary>
	/// The name may hold subfolders, for example "Project/Targets/Top.target", and they are created
	/// first. An existing file is overwritten, which lets one test write the same skin name twice.
	/// </summary>
	protected IUrl WriteFile(string name, string text)
	{
		string path = Path.Combine(UserFolder, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
		return new Url(path);
	}

	/// <summary>
	/// CreateEditor returns the base Editor type, so the result is cast after Open.
	/// </summary>
	protected static CatapultLanguageSkinEditor Open(IUrl url)
	{
		Editor editor = CatapultLanguageSkinEditor.CreateEditor(url);
		editor.Open(url);
		return (CatapultLanguageSkinEditor)editor;
	}

	/// <summary>
	/// Returns null when no entry matches. SingleOrDefault throws if two entries share the same
	/// selector and property.
	/// </summary>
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
		Assert.Equal("de-de", editor.ComputeTitleFile());
	}

	[Fact]
	public void CreatesEditorsForSkinsAndTheirOpenAsOnly()
	{
		// "a.LangSkin" shows that the extension is matched regardless of case. The next lines show
		// that OpenAs overrides the file extension in both directions.
		Assert.NotNull(CatapultLanguageSkinEditor.CreateEditor(new Url("a.LangSkin")));
		Assert.NotNull(CatapultLanguageSkinEditor.CreateEditor(new Url("a.xml") { OpenAs = CatapultLanguageSkinFile.Extension }));
		Assert.Null(CatapultLanguageSkinEditor.CreateEditor(new Url("a.langskin") { OpenAs = ".xml" }));
		Assert.Null(CatapultLanguageSkinEditor.CreateEditor(new Url("a.xml")));
		CatapultLanguageSkinEditor editor = new CatapultLanguageSkinEditor();
		// Opens(null) is true: a URL with no OpenAs falls through to the extension check.
		Assert.True(editor.Opens(null) && editor.Opens(CatapultLanguageSkinFile.Extension));
		Assert.False(editor.Opens(".xml"));
	}

	[Fact]
	public void ShowsPropertiesByTheirFilters()
	{
		CatapultLanguageSkinEditor editor = Open(CopyFactorySkin("en-us.langskin"));

		// Properties that a skin's filters leave out get no entry at all, so Entry returns null
		// for them.
		Assert.NotNull(Entry(editor, "Topic", "LoadingLabel"));
		Assert.Null(Entry(editor, "Topic", "Direction"));
		Assert.Null(Entry(editor, "Frame", "Width"));
		Assert.NotNull(Entry(editor, "Feedback", "SubmitLabel"));
		// Excluded from WebHelp in Print and Online's definition, but listed for HTML5 Tripane.
		Assert.Equal("HTML5 Tripane", Entry(editor, "Toolbar.Print", "PrintLabel").Title);
		Assert.Equal("Print", Entry(editor, "Toolbar.Print", "PrintLabel").Value);
	}

	[Fact]
	public void UpgradesAnOlderSkinToPrintAndOnlineWithFeedback()
	{
		// An older skin: no toggle attributes and no xml:lang, plus a style that no definition
		// knows.
		IUrl url = WriteFile("en-us.langskin", "<Stylesheet><Styles><Style Name=\"Toolbar\"><Property Name=\"SearchLabel\">Find</Property></Style><Style Name=\"Custom\"><Property Name=\"Note\">Mine</Property></Style></Styles></Stylesheet>");

		CatapultLanguageSkinEditor editor = Open(url);

		// No project is set, so the editor falls back to its own defaults.
		Assert.True(editor.ViewModel.WebHelpEnabled && editor.ViewModel.FeedbackEnabled);
		Assert.False(editor.ViewModel.HTML5Enabled);
		Assert.Equal("Find", Entry(editor, "Toolbar", "SearchLabel").Value);
		// The unknown Custom style is still listed and grouped under Print and Online.
		Assert.Equal("Print and Online", Entry(editor, "Custom", "Note").Title);
		// Reads the file from disk, so the upgrade must have been saved during Open without any
		// Save call.
		XmlElement saved = Load(url);
		Assert.Equal("true", saved.GetAttribute("webHelpEnabled"));
		Assert.Equal("true", saved.GetAttribute("feedbackEnabled"));
		Assert.Equal("en-us", saved.GetAttribute("xml:lang"));
	}

	[Fact]
	public void SwitchesAnEmptySkinOnFromTheProjectsTargets()
	{
		// Two targets name default skins of different component types, one is WebHelp2 with no
		// skin, and one is plain.
		WriteFile("Project/Targets/Tripane.target", "<CatapultTarget IsWebHelp2=\"true\" DefaultSkinUrl=\"Skins/Tripane.skin\" />");
		WriteFile("Project/Targets/Top.target", "<CatapultTarget IsWebHelp2=\"true\" DefaultSkinUrl=\"Skins/Top.skin\" />");
		WriteFile("Project/Targets/Components.target", "<CatapultTarget IsWebHelp2=\"true\" />");
		WriteFile("Project/Targets/Print.target", "<CatapultTarget />");
		WriteFile("Project/Skins/Tripane.skin", "<CatapultSkin ComponentType=\"HTMLReg\" />");
		WriteFile("Project/Skins/Top.skin", "<CatapultSkin ComponentType=\"HTMLMap\" />");
		IUrl project = WriteFile("Project/Project.xml", "<CatapultProject Language=\"fr-fr\" />");
		TELTATRO.AppKit.Application.Shared.PrimaryEditor.CurrentProject = new CatapultProject(project.ToFileSystemPath());
		IUrl url = WriteFile("Project/Mine.langskin", "<Stylesheet><Styles /></Stylesheet>");

		CatapultLanguageSkinEditor editor = Open(url);

		XmlElement saved = Load(url);
		// Each of these toggles is expected on.
		foreach (string toggle in new[] { "html5Enabled", "html5TopEnabled", "html5ComponentsEnabled", "webHelpEnabled" })
			Assert.Equal("true", saved.GetAttribute(toggle));
		Assert.False(editor.ViewModel.FeedbackEnabled);
		Assert.Equal("fr-fr", saved.GetAttribute("xml:lang"));
		Assert.Equal("HTML5 Components", Entry(editor, "Published", "BackLabel").Title);

		// Even a skin with no Styles element is switched on during Open.
		IUrl bare = WriteFile("Project/Bare.langskin", "<Stylesheet />");
		Open(bare);
		Assert.Equal("true", Load(bare).GetAttribute("html5TopEnabled"));
	}

	[Fact]
	public void SwitchingComponentsOffDeletesAllFiveComponentStyles()
	{
		CatapultLanguageSkinEditor editor = Open(CopyFactorySkin("en-us.langskin"));

		// The setter changes the document at once, with no Save.
		editor.ViewModel.HTML5ComponentsEnabled = false;

		Assert.Equal("false", editor.ViewModel.SkinDocument.XmlRoot.GetAttribute("html5ComponentsEnabled"));
		foreach (string tag in new[] { "Player", "Map", "Tooltip", "Host", "Published" })
			Assert.Null(editor.ViewModel.SkinDocument.LookupStyle(new XmlStyleSelector(tag)));
		Assert.DoesNotContain(editor.ViewModel.SkinOverrides.Cast<LanguageSkinEntry>(), x => x.Title.Contains("Components"));
		// Styles outside the component set are kept.
		Assert.NotNull(Entry(editor, "Menu", "MenuLabel"));
	}

	[Theory]
	[InlineData(DialogResult.Yes, "de-de", "Suchen")]
	[InlineData(DialogResult.No, "de-de", "Search")]
	[InlineData(DialogResult.Cancel, "en-us", "Search")]
	public void ChangingTheLanguageAsksToReplaceTheStrings(DialogResult answer, string language, string value)
	{
		CatapultLanguageSkinEditor editor = Open(CopyFactorySkin("en-us.langskin"));
		// The answer is set after Open so that it applies only to the language prompt. Yes takes
		// the German strings, No keeps the English strings under de-de, and Cancel leaves the
		// language unchanged.
		UA.TestAnswer = answer;

		editor.ViewModel.Language = XmlLanguageManager.Shared["de-de"];

		Assert.Equal(language, editor.ViewModel.Language.Code);
		Assert.Equal(value, Entry(editor, "Toolbar", "SearchLabel").Value);
		// A language change does not touch the target toggles.
		Assert.Equal("true", editor.ViewModel.SkinDocument.XmlRoot.GetAttribute("html5Enabled"));
	}

	[Fact]
	public void TakesTheLanguageFromXmlLangThenTheFileNameThenTheProject()
	{
		IUrl project = WriteFile("Project.xml", "<CatapultProject Language=\"ja-jp\" />");
		TELTATRO.AppKit.Application.Shared.PrimaryEditor.CurrentProject = new CatapultProject(project.ToFileSystemPath());

		// xml:lang wins over the file name. With no xml:lang the file name wins, and with neither
		// the project's language is used.
		Assert.Equal("en-us", Open(WriteFile("de-de.langskin", "<Stylesheet xml:lang=\"en-us\" webHelpEnabled=\"true\"><Styles /></Stylesheet>")).ViewModel.Language.Code);
		Assert.Equal("de-de", Open(WriteFile("de-de.langskin", "<Stylesheet webHelpEnabled=\"true\"><Styles /></Stylesheet>")).ViewModel.Language.Code);
		Assert.Equal("ja-jp", Open(WriteFile("Mine.langskin", "<Stylesheet webHelpEnabled=\"true\"><Styles /></Stylesheet>")).ViewModel.Language.Code);
	}

	[Fact]
	public void SavesEditedStringsAndRemovesEmptiedOnes()
	{
		CatapultLanguageSkinEditor editor = Open(CopyFactorySkin("de-de.langskin"));
		Entry(editor, "Toolbar", "SearchLabel").Value = "Finden";
		// An emptied value counts as removal rather than an empty string.
		Entry(editor, "Toolbar.Email", "EmailLabel").Value = "";

		Assert.True(editor.Save());

		XmlElement saved = Load(editor.CurrentUrl);
		Assert.Equal("Finden", saved.SelectSingleNode("Styles/Style[@Name='Toolbar']/Property[@Name='SearchLabel']").InnerText);
		// The XPath searches the whole document, so the property must be gone everywhere, not just
		// under Toolbar.Email.
		Assert.Null(saved.SelectSingleNode("//Property[@Name='EmailLabel']"));
	}

	[Fact]
	public void SelectsTheEntryOfAFindResultOnOpenAndReopen()
	{
		// Styles/Topic/LoadingLabel/text, then Styles/Toolbar/Email/EmailLabel/text, each with a
		// first step and a character offset around it.
		IUrl url = CopyFactorySkin("de-de.langskin");
		// The find selection travels on the URL's Tag and picks the entry when the file opens.
		Url found = new Url(url.ToFileSystemPath()) { Tag = Find(0, 0, 1, 0, 0, 3) };

		CatapultLanguageSkinEditor editor = Open(found);
		Assert.Same(Entry(editor, "Topic", "LoadingLabel"), editor.ViewModel.SelectedOverride);

		// Reopening an editor that is already open applies the new Tag's selection.
		editor.Reopen(new Url(url.ToFileSystemPath()) { Tag = Find(0, 0, 0, 1, 0, 0, 2) });
		Assert.Same(Entry(editor, "Toolbar.Email", "EmailLabel"), editor.ViewModel.SelectedOverride);
	}

	/// <summary>
	/// Only FromPath is filled in; the rest of the range keeps its defaults.
	/// </summary>
	private static FindSelection Find(params int[] path)
	{
		FindSelection selection = new FindSelection();
		selection.NodeRange.FromPath.AddRange(path);
		return selection;
	}

	/// <summary>
	/// Reads the file straight from disk, not through the editor, so the assertions check what was
	/// actually written.
	/// </summary>
	private static XmlElement Load(IUrl url)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(url.ToFileSystemPath());
		return doc.DocumentElement;
	}
}
