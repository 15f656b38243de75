// Stand-in for the host application's TELTATRO.XmlKit: only the members the kit calls.
namespace TELTATRO.XmlKit;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;

public static class XmlNodeWrapper
{
	public static string GetAttributeString(XmlNode node, string name)
	{
		return node?.Attributes?[name]?.Value;
	}

	public static void SetAttributeString(XmlNode node, string name, string value)
	{
		((XmlElement)node).SetAttribute(name, value);
	}

	public static bool GetAttributeBool(XmlNode node, string name, bool defaultValue)
	{
		return bool.TryParse(GetAttributeString(node, name), out bool value) ? value : defaultValue;
	}

	public static void SetAttribute(XmlNode node, string name, bool value)
	{
		SetAttributeString(node, name, value ? "true" : "false");
	}

	/// <summary>
	/// The trimmed items of a separated attribute; empty for a null node or a missing attribute.
	/// </summary>
	public static StringList GetAttributeStringList(XmlNode node, string name, char separator)
	{
		StringList list = new StringList();
		string value = GetAttributeString(node, name);
		if (value != null)
			list.AddRange(value.Split(separator).Select(x => x.Trim()).Where(x => x.Length > 0));
		return list;
	}
}

public static class XmlDocumentWrapper
{
	public static void Save(XmlDocument doc, IUrl url)
	{
		string path = url.ToFileSystemPath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", Encoding = new UTF8Encoding(false) };
		using (XmlWriter writer = XmlWriter.Create(path, settings))
			doc.Save(writer);
	}
}

public class XmlLanguage
{
	internal XmlLanguage(CultureInfo culture)
	{
		Code = culture.Name.ToLowerInvariant();
		Language = culture.EnglishName;
	}

	public string Code { get; }

	public string Language { get; }
}

/// <summary>
/// Languages from System.Globalization.CultureInfo; each method takes a code or a file name.
/// </summary>
public class XmlLanguageManager
{
	public static XmlLanguageManager Shared { get; } = new XmlLanguageManager();

	private readonly Dictionary<string, XmlLanguage> _languages = new Dictionary<string, XmlLanguage>();

	public XmlLanguage this[string codeOrFileName]
	{
		get
		{
			if (string.IsNullOrEmpty(codeOrFileName))
				return null;
			CultureInfo culture;
			try
			{
				culture = CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(codeOrFileName));
			}
			catch (ArgumentException)
			{
				return null;
			}
			if (culture.Name.Length == 0 || (culture.CultureTypes & CultureTypes.UserCustomCulture) != 0)
				return null;
			string code = culture.Name.ToLowerInvariant();
			if (!_languages.TryGetValue(code, out XmlLanguage language))
				_languages[code] = language = new XmlLanguage(culture);
			return language;
		}
	}

	public string GetLangID(string codeOrFileName)
	{
		return this[codeOrFileName]?.Code;
	}

	public string GetFullName(string codeOrFileName)
	{
		return this[codeOrFileName]?.Language;
	}
}

/// <summary>
/// A path of child indexes from a node down.
/// </summary>
public class XmlNodePath
{
	private readonly List<int> _indexes = new List<int>();

	public void Push(int index)
	{
		_indexes.Add(index);
	}

	public XmlNode Lookup(XmlNode node)
	{
		foreach (int index in _indexes)
		{
			if (node == null || index < 0 || index >= node.ChildNodes.Count)
				return null;
			node = node.ChildNodes[index];
		}
		return node;
	}
}

public class NodeRange
{
	public List<int> FromPath { get; set; } = new List<int>();
}

/// <summary>
/// The host's find result: where in the document a match starts.
/// </summary>
public class FindSelection
{
	public NodeRange NodeRange { get; set; } = new NodeRange();
}
