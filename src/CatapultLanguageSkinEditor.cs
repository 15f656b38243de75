/*
 * Connects the language skin view model to the application's editor framework. CreateEditor
 * decides from the URL whether this editor handles a file. Init builds a LanguageSkinViewModel
 * from the current project and the start URL, then loads the WPF view by type name from a separate
 * assembly, handing it the view model and this editor. SaveTo passes saving to the view model.
 * When the opening URL carries a FindSelection, OnOpened and OnReopened find the matching entry
 * and select it once the UI is idle.
 */
namespace TELTATRO.CatapultLanguageSkinKit;

using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlStylesKit;
using System.Xml;
using System.Windows;
using System.Windows.Threading;

public class CatapultLanguageSkinEditor : Editor
{
	public CatapultLanguageSkinEditor()
	{
		HelpSystemCSHID = "Language_Skin_Editor";
	}

	//-----------------------------------------------------------------

	public override string RegistryRoot
	{
		get { return "CatapultLanguageSkinEditor"; }
	}

	//-----------------------------------------------------------------

	public override string TypeLabel
	{
		// Looks up localized string 12, with the English text as the fallback.
		get { return LanguageSkinStrings.Get(12, "Language Skin Editor"); }
	}

	//-----------------------------------------------------------------

	public override string ComputeTitleFile()
	{
		// With no URL yet, the base title is used; otherwise the title is the file name without
		// its extension.
		if (CurrentUrl == null)
			return base.ComputeTitleFile();
		return CurrentUrl.NameWithoutExtension;
	}

	//-----------------------------------------------------------------

	public LanguageSkinViewModel ViewModel
	{
		get { return _viewModel; }
		private set { _viewModel = value; }
	}

	//-----------------------------------------------------------------

	private LanguageSkinViewModel _viewModel;

	//-----------------------------------------------------------------

	public override IPaneView PaneView
	{
		get { return _paneView; }
	}

	//-----------------------------------------------------------------

	private IPaneView _paneView;

	//-----------------------------------------------------------------
	// Overrides

	public static Editor CreateEditor(IUrl url)
	{
		// An explicit OpenAs must equal the skin extension exactly. Only when OpenAs is null or
		// empty does the file's own extension decide. Any other case returns null, meaning this
		// editor declines the URL.
		if (url.OpenAs == CatapultLanguageSkinFile.Extension)
			return new CatapultLanguageSkinEditor();
		if (string.IsNullOrEmpty(url.OpenAs))
			if (url.HasExtensionIn(CatapultLanguageSkinFile.Extension))
				return new CatapultLanguageSkinEditor();
		return null;
	}

	//-----------------------------------------------------------------

	public override void Init()
	{
		CatapultProject proj = RootEditor.GetCurrentProject() as CatapultProject;

		// The view model must exist before the view is loaded, because it is passed into the
		// view's constructor.
		ViewModel = new LanguageSkinViewModel(proj, StartUpUrl, OperationManager);

		// The type array and the argument array match one to one: an ILanguageSkinViewModel and an
		// Editor. The `as` cast leaves _paneView null if the loaded object is not an IPaneView.
		_paneView = ComponentLoader.TryLoadComponent(
			new Url("app:TELTATRO.CatapultWpfKit.dll", UrlParseOptions.None, UriKind.RelativeOrAbsolute),
			"TELTATRO.CatapultWpfKit.LanguageSkinEditorView",
			new System.Type[] { typeof(ILanguageSkinViewModel), typeof(Editor) },
			new object[] { ViewModel, this }) as IPaneView;

		// Runs last, so ViewModel and PaneView are already set when the base initialization
		// executes.
		base.Init();
	}

	//-----------------------------------------------------------------

	public override bool SaveTo(IUrl url)
	{
		// Always reports success; a failure in Save can surface only as an exception.
		ViewModel.Save(url);
		return true;
	}

	//-----------------------------------------------------------------

	public override bool Opens(string openAs)
	{
		// Accepts a null openAs but, unlike CreateEditor, not an empty string.
		return openAs == null || openAs == CatapultLanguageSkinFile.Extension;
	}

	//-----------------------------------------------------------------

	protected override void OnOpened()
	{
		base.OnOpened();

		// Select the correct entry if the coming from the find results
		if (CurrentUrl != null && CurrentUrl.Tag is FindSelection selection)
		{
			// Rebuilds the find hit's path against this document: the root index is forced to 1,
			// and the first and last steps of FromPath are dropped. For example, FromPath
			// [0,3,2,5] gives [1,3,2], so findNode is the parent of the hit.
			XmlNodePath xnp = new XmlNodePath();
			xnp.Push(1);
			for (int i = 1; i < selection.NodeRange.FromPath.Count - 1; i++)
			{
				xnp.Push(selection.NodeRange.FromPath[i]);
			}

			// findNode is compared by reference below, so it must come from the same XmlDocument
			// the view model edits.
			XmlNode findNode = xnp.Lookup(ViewModel.SkinDocument.XmlDocument);

			// Each entry's property node is looked up under its tag style first, then under its
			// style class.
			foreach (ILanguageSkinEntry over in ViewModel.SkinOverrides)
			{
				XmlNode compNode = ViewModel.SkinDocument.LookupProperty(ViewModel.SkinDocument.LookupStyle(new XmlStyleSelector(over.SelectorString)), over.Property);
				if (compNode == null) // In case it is a css class property we have to do this
				{
					XmlNode classNode = ViewModel.SkinDocument.LookupStyleClass(new XmlStyleSelector(over.SelectorString));
					if (classNode != null)
					{
						compNode = ViewModel.SkinDocument.LookupProperty(classNode, over.Property);
					}
				}
				// An entry matches when findNode is the first child of its property node; only the
				// first match is used.
				if (compNode != null && compNode.FirstChild == findNode)
				{
					// Deferred to ContextIdle so the selection is applied after the view's pending
					// work has run, rather than during opening.
					System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() => ViewModel.SelectedOverride = over), DispatcherPriority.ContextIdle);
					break;
				}
			}
		}
	}

	//-----------------------------------------------------------------

	protected override void OnReopened(IUrl url)
	{
		// Same matching as OnOpened, but the FindSelection is read from the reopened url argument;
		// CurrentUrl only has to be non-null.
		base.OnReopened(url);

		// Select the correct entry if the coming from the find results
		if (CurrentUrl != null && url.Tag is FindSelection selection)
		{
			// Builds the path exactly as in OnOpened: root index 1, then FromPath without its
			// first and last steps.
			XmlNodePath xnp = new XmlNodePath();
			xnp.Push(1);

			for (int i = 1; i < selection.NodeRange.FromPath.Count - 1; i++)
			{
				xnp.Push(selection.NodeRange.FromPath[i]);
			}

			XmlNode findNode = xnp.Lookup(ViewModel.SkinDocument.XmlDocument);

			foreach (ILanguageSkinEntry over in ViewModel.SkinOverrides)
			{
				XmlNode compNode = ViewModel.SkinDocument.LookupProperty(ViewModel.SkinDocument.LookupStyle(new XmlStyleSelector(over.SelectorString)), over.Property);
				if (compNode == null) // In case it is a css class property we have to do this
				{
					XmlNode classNode = ViewModel.SkinDocument.LookupStyleClass(new XmlStyleSelector(over.SelectorString));
					if (classNode != null)
					{
						compNode = ViewModel.SkinDocument.LookupProperty(classNode, over.Property);
					}
				}
				if (compNode != null && compNode.FirstChild == findNode)
				{
					System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>ViewModel.SelectedOverride = over), DispatcherPriority.ContextIdle);
					break;
				}
			}
		}
	}
}
