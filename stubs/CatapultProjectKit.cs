// Stand-in for the host application's TELTATRO.CatapultProjectKit: the project file, its targets
// and skins, and the factory and user-defined language skins (Factory/ in the application's folder).
namespace TELTATRO.CatapultProjectKit;

using System;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;

public static class CatapultLanguageSkinFile
{
	public const string Extension = ".langskin";
}

public enum ComponentType
{
	HTMLReg,
	HtmlPlayer,
	HTMLMap,
	HTMLTooltip,
	InteractiveHost,
	InteractivePublished
}

/// <summary>
/// A target file: &lt;CatapultTarget IsWebHelp2="true" DefaultSkinUrl="Skins/X.skin" /&gt;, the
/// skin path relative to the project.
/// </summary>
public class CatapultTargetFile
{
	internal XmlElement Root;
	internal string ProjectFolder;

	public bool IsWebHelp2
	{
		get { return XmlNodeWrapper.GetAttributeBool(Root, "IsWebHelp2", false); }
	}

	public IUrl GetDefaultSkinUrl()
	{
		string skin = XmlNodeWrapper.GetAttributeString(Root, "DefaultSkinUrl");
		return string.IsNullOrEmpty(skin) ? null : new Url(Path.Combine(ProjectFolder, skin));
	}
}

/// <summary>
/// A skin file: &lt;CatapultSkin ComponentType="HTMLReg" /&gt;.
/// </summary>
public class CatapultSkinFile
{
	public ComponentType ComponentType { get; internal set; }
}

/// <summary>
/// A project file: &lt;CatapultProject Language="en-us" /&gt;, with its targets in Targets/ beside it.
/// </summary>
public class CatapultProject
{
	private readonly string _folder;

	public CatapultProject(string path)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		Language = XmlNodeWrapper.GetAttributeString(doc.DocumentElement, "Language");
		_folder = Path.GetDirectoryName(Path.GetFullPath(path));
	}

	public string Language { get; }

	public UrlList CollectTargets()
	{
		return Files(Path.Combine(_folder, "Targets"), "*");
	}

	private static XmlElement TryLoadRoot(IUrl url)
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(url.ToFileSystemPath());
			return doc.DocumentElement;
		}
		catch (Exception)
		{
			return null;
		}
	}

	public CatapultTargetFile TryLoadTarget(IUrl url)
	{
		XmlElement root = TryLoadRoot(url);
		return root == null ? null : new CatapultTargetFile { Root = root, ProjectFolder = _folder };
	}

	public CatapultSkinFile TryLoadSkin(IUrl url)
	{
		XmlElement root = url == null ? null : TryLoadRoot(url);
		if (root == null)
			return null;
		Enum.TryParse(XmlNodeWrapper.GetAttributeString(root, "ComponentType"), out ComponentType type);
		return new CatapultSkinFile { ComponentType = type };
	}

	private static string FactoryFolder
	{
		get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Factory"); }
	}

	private static string FactorySkinPath(string languageCode)
	{
		return Path.Combine(FactoryFolder, "LanguageSkins", languageCode + CatapultLanguageSkinFile.Extension);
	}

	private static UrlList Files(string folder, string pattern)
	{
		UrlList list = new UrlList();
		if (Directory.Exists(folder))
			list.AddRange(Directory.GetFiles(folder, pattern).Select(x => new Url(x)));
		return list;
	}

	/// <summary>
	/// The factory styles definition of an output type, or with languageFile the factory skin of
	/// the language; null when the file is missing.
	/// </summary>
	public static XmlStylesDocument GetDefaultStylesDefForType(string type, string languageCode, bool languageFile)
	{
		string path = languageFile ? FactorySkinPath(languageCode) : Path.Combine(FactoryFolder, "StylesDefs", type + ".xml");
		if (!File.Exists(path))
			return null;
		XmlStylesDocument doc = new XmlStylesDocument();
		doc.Load(new Url(path));
		return doc;
	}

	public static UrlList GetLangaugeSkins()
	{
		return Files(Path.Combine(FactoryFolder, "LanguageSkins"), "*" + CatapultLanguageSkinFile.Extension);
	}

	/// <summary>
	/// One skin per language in Factory/Languages.txt: the user-defined one where it exists, else
	/// the factory one, which may be missing.
	/// </summary>
	public static UrlList GetAllLangaugeSkins()
	{
		UrlList list = new UrlList();
		foreach (string code in File.ReadAllLines(Path.Combine(FactoryFolder, "Languages.txt")).Select(x => x.Trim()).Where(x => x.Length > 0))
		{
			IUrl custom = GetCustomLanguageSkinUrl(code + CatapultLanguageSkinFile.Extension);
			list.Add(custom.DoesFileExist() ? (Url)custom : new Url(FactorySkinPath(code)));
		}
		return list;
	}

	private static string CustomFolder
	{
		get { return Path.Combine(FileSystem.UserDataFolder, "LanguageSkins"); }
	}

	public static bool IsCustomLanguageSkin(IUrl url)
	{
		return string.Equals(Path.GetDirectoryName(url.ToFileSystemPath()), Path.GetFullPath(CustomFolder), StringComparison.OrdinalIgnoreCase);
	}

	public static IUrl GetCustomLanguageSkinUrl(string fileName)
	{
		return new Url(Path.Combine(CustomFolder, fileName));
	}
}
