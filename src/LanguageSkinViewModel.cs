/*
 * Holds the editable model of a language skin. The skin XML is loaded as the master of a computed
 * styles document, and LoadEntries rebuilds SkinOverrides from it. Each enabled output flag,
 * stored as a root attribute, merges that output's default definitions for the current language
 * into the list under the output's label; a final pass adds the skin's own remaining selectors.
 * Turning a flag off deletes that output's styles before rebuilding, and changing Language can
 * reset the strings after a prompt. Save writes every entry into the skin document, then writes
 * the XML to the URL.
 */
namespace TELTATRO.CatapultLanguageSkinKit;

using System.Collections.Generic;
using System.Linq;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CatapultProjectKit;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using TELTATRO.AppKit;

public class LanguageSkinViewModel : ViewModelBase, ILanguageSkinViewModel
{
	public string UncheckTargetConfirmationString
	{
		// The {0} placeholder takes the name of the output being unchecked.
		get { return LanguageSkinStrings.Get(17, "Unchecking this box will remove all {0} related strings from the language skin. Do you want to continue?"); }
	}

	//-----------------------------------------------------------------

	public KeyValuePair<string, string> FeedbackNameDefKvp
	{
		// Key is the label stored in entry titles; Value is the definition type name passed to
		// GetDefaultStylesDefForType. Unlike the other labels, this one is not localized.
		get { return new KeyValuePair<string, string>("Feedback", "FeedbackSkin"); }
	}

	//-----------------------------------------------------------------

	public KeyValuePair<string, string> HTML5NameDefKvp
	{
		get { return new KeyValuePair<string, string>(LanguageSkinStrings.Get(19, "HTML5 Tripane"), "HTML5Skin"); }
	}

	//-----------------------------------------------------------------

	public KeyValuePair<string, string> HTML5TopNameDefKvp
	{
		get { return new KeyValuePair<string, string>(LanguageSkinStrings.Get(27, "HTML5 Top/Side Navigation"), "Fluid"); }
	}

	//-----------------------------------------------------------------

	public KeyValuePair<string, string[]> HTML5ComponentsNameDefKvp
	{
		// One label covers five component definitions. LoadEntries and the flag setter both
		// iterate the array, so every component is loaded or removed under the same title.
		get { return new KeyValuePair<string, string[]>(LanguageSkinStrings.Get(24, "HTML5 Components"), new string[] { ComponentType.HtmlPlayer.ToString(), ComponentType.HTMLMap.ToString(), ComponentType.HTMLTooltip.ToString(), ComponentType.InteractiveHost.ToString(), ComponentType.InteractivePublished.ToString() }); }
	}

	//-----------------------------------------------------------------

	public KeyValuePair<string, string> WebHelpNameDefKvp
	{
		get { return new KeyValuePair<string, string>(LanguageSkinStrings.Get(25, "Print and Online"), "MasterSkin"); }
	}

	//-----------------------------------------------------------------

	public XmlStylesDocument SkinDocument
	{
		// Follows CurrentComputedDocument, so after that document is replaced, this returns the
		// replacement's master.
		get { return CurrentComputedDocument?.MasterDocument; }
	}

	//-----------------------------------------------------------------

	private IUrl _skinUrl;

	//-----------------------------------------------------------------

	private ILanguageSkinEntry _selectedOverride;

	//-----------------------------------------------------------------

	private XmlComputedStylesDocument _currentComputedDocument;
	/// <summary>
	/// Replaced whenever the skin's styles are rebuilt (removing an output, resetting strings) so
	/// that computed lookups see the edited XML.
	/// </summary>
	private XmlComputedStylesDocument CurrentComputedDocument
	{
		get { return _currentComputedDocument; }
		set { SetProperty(nameof(CurrentComputedDocument), _currentComputedDocument, value, x => _currentComputedDocument = x); }
	}

	//-----------------------------------------------------------------

	private bool? _html5Enabled;
	/// <summary>
	/// Read lazily from the html5Enabled root attribute, default false, then cached. The setter
	/// reads _html5Enabled.Value, so the cache must already be filled; the constructor's
	/// LoadEntries reads every flag, which ensures this.
	/// </summary>
	public bool HTML5Enabled
	{
		get
		{
			if (!_html5Enabled.HasValue)
				_html5Enabled = XmlNodeWrapper.GetAttributeBool(SkinDocument.XmlRoot, "html5Enabled", false);
			return _html5Enabled.Value;
		}
		set
		{
			SetProperty(nameof(HTML5Enabled), _html5Enabled.Value, value, x =>
			{
				XmlNodeWrapper.SetAttribute(SkinDocument.XmlRoot, "html5Enabled", x);
				_html5Enabled = x;
				// Styles are removed before LoadEntries, so the rebuilt list contains no values
				// from the deleted styles.
				if (x == false)
					RemoveSkinEntriesForTarget(HTML5NameDefKvp);
				LoadEntries();
			});
		}
	}

	private bool? _html5TopEnabled;
	/// <summary>
	/// Same pattern as HTML5Enabled, backed by the html5TopEnabled root attribute.
	/// </summary>
	public bool HTML5TopEnabled
	{
		get
		{
			if (!_html5TopEnabled.HasValue)
				_html5TopEnabled = XmlNodeWrapper.GetAttributeBool(SkinDocument.XmlRoot, "html5TopEnabled", false);
			return _html5TopEnabled.Value;
		}
		set
		{
			SetProperty(nameof(HTML5TopEnabled), _html5TopEnabled.Value, value, x =>
			{
				XmlNodeWrapper.SetAttribute(SkinDocument.XmlRoot, "html5TopEnabled", x);
				_html5TopEnabled = x;
				if (x == false)
					RemoveSkinEntriesForTarget(HTML5TopNameDefKvp);
				LoadEntries();
			});
		}
	}
	
	private bool? _html5ComponentsEnabled;
	/// <summary>
	/// Same pattern as HTML5Enabled, backed by the html5ComponentsEnabled root attribute, but it
	/// covers five definitions.
	/// </summary>
	public bool HTML5ComponentsEnabled
	{
		get
		{
			if (!_html5ComponentsEnabled.HasValue)
				_html5ComponentsEnabled = XmlNodeWrapper.GetAttributeBool(SkinDocument.XmlRoot, "html5ComponentsEnabled", false);
			return _html5ComponentsEnabled.Value;
		}
		set
		{
			SetProperty(nameof(HTML5ComponentsEnabled), _html5ComponentsEnabled.Value, value, x =>
			{
				XmlNodeWrapper.SetAttribute(SkinDocument.XmlRoot, "html5ComponentsEnabled", x);
				_html5ComponentsEnabled = value;
				if (x == false)
				{
					// Each component definition is removed in turn, keyed by its own type name
					// under the shared label.
					foreach (string defValue in HTML5ComponentsNameDefKvp.Value)
					{
						RemoveSkinEntriesForTarget(new KeyValuePair<string, string>(HTML5ComponentsNameDefKvp.Key, defValue));
					}
				}
				LoadEntries();
			});
		}
	}

	private bool? _webHelpEnabled;
	/// <summary>
	/// Same pattern as HTML5Enabled, backed by the webHelpEnabled root attribute.
	/// </summary>
	public bool WebHelpEnabled
	{
		get
		{
			if (!_webHelpEnabled.HasValue)
				_webHelpEnabled = XmlNodeWrapper.GetAttributeBool(SkinDocument.XmlRoot, "webHelpEnabled", false);
			return _webHelpEnabled.Value;
		}
		set
		{
			SetProperty(nameof(WebHelpEnabled), _webHelpEnabled.Value, value, x =>
			{
				XmlNodeWrapper.SetAttribute(SkinDocument.XmlRoot, "webHelpEnabled", x);
				_webHelpEnabled = x;
				if (x == false)
					RemoveSkinEntriesForTarget(WebHelpNameDefKvp);
				LoadEntries();
			});
		}
	}

	private bool? _feedbackEnabled;
	/// <summary>
	/// Same pattern as HTML5Enabled, backed by the feedbackEnabled root attribute.
	/// </summary>
	public bool FeedbackEnabled
	{
		get
		{
			if (!_feedbackEnabled.HasValue)
				_feedbackEnabled = XmlNodeWrapper.GetAttributeBool(SkinDocument.XmlRoot, "feedbackEnabled", false);
			return _feedbackEnabled.Value;
		}
		set
		{
			SetProperty(nameof(FeedbackEnabled), _feedbackEnabled.Value, value, x =>
			{
				XmlNodeWrapper.SetAttribute(SkinDocument.XmlRoot, "feedbackEnabled", x);
				_feedbackEnabled = x;
				if (x == false)
					RemoveSkinEntriesForTarget(FeedbackNameDefKvp);
				LoadEntries();
			});
		}
	}

	//-----------------------------------------------------------------

	public XmlLanguage _language;

	public XmlLanguage Language
	{
		get
		{
			if (_language == null)
			{
				// When xml:lang is absent, _language stays null and every later read checks the
				// attribute again.
				string code = XmlNodeWrapper.GetAttributeString(SkinDocument.XmlRoot, "xml:lang");
				if (code != null)
					_language = XmlLanguageManager.Shared[code];
			}
			return _language;
		}
		set
		{
			// A prompt appears only when switching from an existing language to a different one.
			// On Cancel, the old language stays, and the change notice is re-raised at
			// ContextIdle, after the current binding update, so the bound control shows the old
			// value again.
			if ((_language != value) && (_language != null) && (CheckClearExistingEntries(value.Language) == false))
			{
				System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() => OnPropertyChanged("Language")), DispatcherPriority.ContextIdle);
				return;
			}
			SetProperty(nameof(Language), _language, value, x =>
			{
				_language = x;

				// The new code is stored on the root first, so LoadEntries loads the defaults for
				// that language.
				XmlNodeWrapper.SetAttributeString(SkinDocument.XmlRoot, "xml:lang", _language.Code);

				LoadEntries();
			});
		}
	}

	//-----------------------------------------------------------------

	private ViewModelCollection<ILanguageSkinEntry> _skinOverrides;
	public ViewModelCollection<ILanguageSkinEntry> SkinOverrides
	{
		get { return _skinOverrides; }
		set { _skinOverrides = value; }
	}

	//-----------------------------------------------------------------

	public ILanguageSkinEntry SelectedOverride
	{
		get
		{
			// Defaults lazily to the first entry, or null when the list is empty.
			if (_selectedOverride == null)
				_selectedOverride = SkinOverrides.FirstOrDefault();
			return _selectedOverride;
		}
		set
		{
			_selectedOverride = value;
			OnPropertyChanged(nameof(SelectedOverride));
		}
	}

	//-----------------------------------------------------------------

	public LanguageSkinViewModel(CatapultProject proj, IUrl languageSkin, IOperationManager manager)
	{
		// The collection must exist before Language or any flag is set, since those setters call
		// LoadEntries, which clears it.
		this._skinOverrides = new ViewModelCollection<ILanguageSkinEntry>();

		this._skinUrl = languageSkin;
		// The loaded skin becomes the master of the computed document, paired with an empty styles
		// document.
		var tempDoc = new XmlStylesDocument();
		tempDoc.Load(_skinUrl);
		CurrentComputedDocument = new XmlComputedStylesDocument(tempDoc, new XmlStylesDocument());

		bool changesMade = false;

		// Without xml:lang, the file name is tried as a language id first, and the project's
		// language is the fallback. Writing the attribute counts as a change, so the file is saved
		// at the end.
		if (Language == null)
		{
			if (XmlLanguageManager.Shared.GetLangID(_skinUrl.GetFileName()) != null)
				Language = XmlLanguageManager.Shared[_skinUrl.GetFileName()];
			else
				Language = XmlLanguageManager.Shared[proj.Language];
			changesMade = true;
		}

		this.OperationManager = manager;

		// Builds the entries and also fills every flag cache that the setters below depend on.
		LoadEntries();

		// The test looks at four flags; Feedback is not among them. Each setter call below
		// rebuilds the entries.
		if ((HTML5Enabled == false) && (HTML5ComponentsEnabled == false) && (HTML5TopEnabled == false) && (WebHelpEnabled == false) && (SkinDocument.XmlRoot.FirstChild?.HasChildNodes == true))
		{
			// Upgrade from previous version; no toggles were there
			WebHelpEnabled = true;
			FeedbackEnabled = true;
			changesMade = true;
		}
		else if ((HTML5TopEnabled == false) && (HTML5Enabled == false) && (HTML5ComponentsEnabled == false) && (WebHelpEnabled == false))
		{
			// (Trying for) Easy upgrade to V6; based on what target files exist
			foreach (Url targetUrl in proj.CollectTargets())
			{
				// Each loadable target sets one flag. An IsWebHelp2 target with no loadable
				// default skin enables Components, one whose skin is HTMLReg enables Tripane, and
				// any other such skin enables Top/Side Navigation. A target without IsWebHelp2
				// enables Print and Online.
				CatapultTargetFile targetFile = proj.TryLoadTarget(targetUrl);
				// Targets that fail to load are skipped and do not count as a change.
				if (targetFile != null)
				{
					if (targetFile.IsWebHelp2)
					{
						CatapultSkinFile skin = proj.TryLoadSkin(targetFile.GetDefaultSkinUrl());
						if (skin == null)
							HTML5ComponentsEnabled = true;
						else if (skin.ComponentType == ComponentType.HTMLReg)
							HTML5Enabled = true;
						else
							HTML5TopEnabled = true;
					}
					else
						WebHelpEnabled = true;
					changesMade = true;
				}
			}
		}

		// Saves at once, so the defaulted language and the inferred flags reach the file before
		// any edit.
		if (changesMade)
			Save(_skinUrl);
	}

	/// <summary>
	/// Rebuilds SkinOverrides from scratch, visiting enabled outputs in a fixed order: Tripane,
	/// Components, Top/Side, Print and Online, Feedback. An entry already present gains the later
	/// output's label. The final pass over the skin uses an empty title, which leaves the titles of
	/// existing entries unchanged and gives new ones the Print and Online label.
	/// </summary>
	private void LoadEntries()
	{
		// We just toggled something or changed languages
		_skinOverrides.Clear();

		if (HTML5Enabled)
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(HTML5NameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(HTML5NameDefKvp.Value, Language.Code, true), HTML5NameDefKvp.Key);

		if (HTML5ComponentsEnabled)
		{
			foreach (string defValue in HTML5ComponentsNameDefKvp.Value)
			{
				LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(defValue, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(defValue, Language.Code, true), HTML5ComponentsNameDefKvp.Key);
			}
		}
		
		if (HTML5TopEnabled)
		{
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, true), HTML5TopNameDefKvp.Key);
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, true), HTML5TopNameDefKvp.Key);
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(HTML5TopNameDefKvp.Value, Language.Code, true), HTML5TopNameDefKvp.Key);
		}

		if (WebHelpEnabled)
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(WebHelpNameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(WebHelpNameDefKvp.Value, Language.Code, true), WebHelpNameDefKvp.Key);
		
		if (FeedbackEnabled)
			LoadSkinDefaults(CatapultProject.GetDefaultStylesDefForType(FeedbackNameDefKvp.Value, Language.Code, false), CatapultProject.GetDefaultStylesDefForType(FeedbackNameDefKvp.Value, Language.Code, true), FeedbackNameDefKvp.Key);

		// Load all other entries automatically
		LoadComputedStyles(CurrentComputedDocument, string.Empty);
	}

	private void RemoveSkinEntriesForTarget(KeyValuePair<string, string> target)
	{
		// Only the output's default definition (the false variant) is read, to list the tags it
		// defines.
		List<string> tags = new XmlComputedStylesDocument(CatapultProject.GetDefaultStylesDefForType(target.Value, Language.Code, false), null).CollectTags();
		foreach (string item in tags)
		{
			XmlStyleSelector sel = new XmlStyleSelector(item, null);
			XmlNode selNode = SkinDocument.LookupStyle(sel);
			if (selNode != null)
			{
				// The whole style element for the tag is deleted from the skin, including
				// properties that other enabled outputs also define, so any custom strings under
				// that tag are lost.
				selNode.ParentNode.RemoveChild(selNode);
			}
		}
		// Rewraps the edited skin so that computed lookups reflect the removals.
		CurrentComputedDocument = new XmlComputedStylesDocument(SkinDocument, new XmlStylesDocument());
	}

	private void LoadSkinDefaults(XmlStylesDocument defaultFile, XmlStylesDocument languageFile, string title)
	{
		// The combined view takes the output's defaults, then the skin, then the language file;
		// which one a lookup takes its value from is decided inside XmlComputedStylesDocument.
		LoadComputedStyles(new XmlComputedStylesDocument(defaultFile, SkinDocument, languageFile), title);
	}

	private void LoadComputedStyles(XmlComputedStylesDocument comp, string title)
	{
		// Visits each tag selector, then each class under it; for example, tag p with classes a
		// and b gives p, p.a, p.b.
		List<string> tags = comp.CollectTags();

		foreach (string item in tags)
		{
			XmlStyleSelector sel = new XmlStyleSelector(item, null);
			GetSelectorValue(sel, comp, title);

			foreach (string value in comp.CollectClasses(item))
			{
				XmlStyleSelector selClass = new XmlStyleSelector(item, value);
				GetSelectorValue(selClass, comp, title);
			}
		}
	}

	private void GetSelectorValue(XmlStyleSelector sel, XmlComputedStylesDocument comp, string title)
	{
		// Class selectors are filtered only on the Print and Online pass. A class that excludes
		// WebHelp without including it is skipped, and likewise for PDF.
		if ((sel != null) && (sel.Class != null))
		{
			// We do want to get web help only class selectors though, since some strings are located only there.
			if (title == WebHelpNameDefKvp.Key)
			{
				XmlNode tempNode = comp.LookupStyleClass(sel);
				if (tempNode != null)
				{
					StringList list = XmlNodeWrapper.GetAttributeStringList(tempNode, "IncludeFilters", ',');
					StringList excludeList = XmlNodeWrapper.GetAttributeStringList(tempNode, "ExcludeFilters", ',');

					if ((list.Contains("WebHelp") == false) && (excludeList.Contains("WebHelp") == true))
						return;
					if ((list.Contains("PDF") == false) && (excludeList.Contains("PDF") == true))
						return;
				}
			}
		}

		StringList props = new StringList();
		comp.CollectProperties(sel, props, false);

		foreach (string prop in props)
		{
			XmlNode node = comp.LookupPropertyDefinition(prop);

			// Filters are gathered from the property definition and all its ancestors, so a filter
			// on an enclosing element applies to every property below it.
			StringList includeList = XmlNodeWrapper.GetAttributeStringList(node, "IncludeFilters", ',');
			StringList excludeList = XmlNodeWrapper.GetAttributeStringList(node, "ExcludeFilters", ',');

			while (node != null && node.ParentNode != null)
			{
				node = node.ParentNode;
				includeList.AddRange(XmlNodeWrapper.GetAttributeStringList(node, "IncludeFilters", ','));
				excludeList.AddRange(XmlNodeWrapper.GetAttributeStringList(node, "ExcludeFilters", ','));
			}

			// A property is kept if LanguageSkin is included, if there are exclusions that leave
			// out LanguageSkin, or if there are no filters at all. For example, include WebHelp
			// with no excludes fails all three tests and is dropped, while exclude PDF alone is
			// kept.
			if (includeList.Contains("LanguageSkin") || (excludeList.Count != 0 && !excludeList.Contains("LanguageSkin")) || ((excludeList.Count == 0) && (includeList.Count == 0)))
			{
				// The display name is the style title, followed by a dot and the class title for
				// class selectors.
				string name = comp.GetStyleTitle(sel) + ((sel.Class != null) ? "." + comp.GetStyleClassTitle(sel) : null);
				// Entries are unique by property and selector string. A repeat from another output
				// appends its label, for example "HTML5 Tripane, Print and Online", and overwrites
				// the value only when the new lookup is non-empty.
				if (_skinOverrides.Any(entry => (entry.Property == prop) && (entry.SelectorString == sel.ToString()))) // If it is just updating selectors already there
				{
					LanguageSkinEntry oldEntry = _skinOverrides.Where(entry => (entry.Property == prop) && (entry.SelectorString == sel.ToString())).First() as LanguageSkinEntry;
					if ((!string.IsNullOrEmpty(title)) && (oldEntry.Title.Contains(title) == false))
						oldEntry.Title += string.Format(", {0}", title);
					string value = comp.LookupString(sel, prop);
					if (!string.IsNullOrEmpty(value))
						oldEntry.Value = value;
					continue;
				}
				if (string.IsNullOrEmpty(title))
				{
					// Reassigning the parameter means the fallback label also applies to the later
					// properties of this selector within the same call.
					title = WebHelpNameDefKvp.Key;
				}
				_skinOverrides.Add(new LanguageSkinEntry() { Title = title, Name = name, Property = prop, Value = comp.LookupString(sel, prop), Selector = sel, ParentModel = this });
			}
		}
	}

	public void Save(IUrl saveUrl)
	{
		// The URL is kept as the skin's location for later saves.
		_skinUrl = saveUrl;

		foreach (LanguageSkinEntry item in _skinOverrides)
		{
			// Empty values are written as null instead of an empty string, and the computed
			// document is recomputed after each write.
			SkinDocument.SetProperty(item.Selector, item.Property, Value.IsNullOrEmpty(item.Value) ? null : item.Value);
			CurrentComputedDocument.Recompute();
		}

		// Only the skin document's XML is written.
		XmlDocumentWrapper.Save(SkinDocument.XmlDocument, _skinUrl);
	}

	private bool CheckClearExistingEntries(string language)
	{
		// Yes resets the strings and No keeps them; both return true. Cancel returns false, so the
		// Language setter abandons the change.
		DialogResult result = TELTATRO.AppKit.Application.Shared.PrimaryEditor.UA.ConfirmYesNoCancel(string.Format(LanguageSkinStrings.Get(26, "Replace existing strings with the defaults for {0}?"), language));
		if (result == DialogResult.Cancel)
			return false;
		if (result == DialogResult.Yes)
		{
			// Only the strings are replaced; the output-type toggles on the root stay.
			XmlElement root = SkinDocument.XmlRoot;
			// The old root is captured first, because this assignment makes SkinDocument refer to
			// the replacement, whose root then receives each of the old attributes.
			CurrentComputedDocument = new XmlComputedStylesDocument();
			foreach (XmlAttribute attribute in root.Attributes)
				SkinDocument.XmlRoot.SetAttribute(attribute.Name, attribute.Value);
		}
		return true;
	}
}
