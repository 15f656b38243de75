// Stand-in for the host application's TELTATRO.XmlStylesKit: only the members the kit calls.
// A styles file is <Stylesheet><Styles><Style Name Title><Property Name>value</Property>
// <Class Name Title><Property .../></Class></Style></Styles></Stylesheet>.
namespace TELTATRO.XmlStylesKit;

using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;

/// <summary>
/// "Tag" or "Tag.Class".
/// </summary>
public class XmlStyleSelector
{
	public XmlStyleSelector(string selector)
	{
		int dot = selector.IndexOf('.');
		Tag = dot < 0 ? selector : selector.Substring(0, dot);
		Class = dot < 0 ? null : selector.Substring(dot + 1);
	}

	public XmlStyleSelector(string tag, string cls)
	{
		Tag = tag;
		Class = cls;
	}

	public string Tag { get; }

	public string Class { get; }

	public override string ToString()
	{
		return Class == null ? Tag : Tag + "." + Class;
	}
}

public class XmlStylesDocument
{
	public XmlStylesDocument()
	{
		XmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Stylesheet><Styles /></Stylesheet>");
	}

	public XmlDocument XmlDocument { get; } = new XmlDocument();

	public XmlElement XmlRoot
	{
		get { return XmlDocument.DocumentElement; }
	}

	internal XmlElement Styles
	{
		get { return XmlRoot["Styles"]; }
	}

	public void Load(IUrl url)
	{
		XmlDocument.Load(url.ToFileSystemPath());
	}

	private static XmlElement Child(XmlNode parent, string element, string name)
	{
		return parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == element && x.GetAttribute("Name") == name);
	}

	/// <summary>
	/// The style of a selector without a class; null for a class selector.
	/// </summary>
	public XmlNode LookupStyle(XmlStyleSelector sel)
	{
		return sel.Class == null ? Child(Styles, "Style", sel.Tag) : null;
	}

	public XmlNode LookupStyleClass(XmlStyleSelector sel)
	{
		return sel.Class == null ? null : Child(Child(Styles, "Style", sel.Tag), "Class", sel.Class);
	}

	/// <summary>
	/// The style, or the class, that a selector names.
	/// </summary>
	internal XmlNode LookupStyleOrClass(XmlStyleSelector sel)
	{
		return sel.Class == null ? LookupStyle(sel) : LookupStyleClass(sel);
	}

	public XmlNode LookupProperty(XmlNode node, string name)
	{
		return Child(node, "Property", name);
	}

	/// <summary>
	/// Writes a property, creating its style and class when missing; a null value removes it.
	/// </summary>
	public void SetProperty(XmlStyleSelector sel, string name, string value)
	{
		if (value == null)
		{
			XmlNode property = LookupProperty(LookupStyleOrClass(sel), name);
			property?.ParentNode.RemoveChild(property);
			return;
		}
		XmlElement style = GetOrAdd(Styles, "Style", sel.Tag);
		GetOrAdd(sel.Class == null ? style : GetOrAdd(style, "Class", sel.Class), "Property", name).InnerText = value;
	}

	private XmlElement GetOrAdd(XmlNode parent, string element, string name)
	{
		XmlElement child = Child(parent, element, name);
		if (child == null)
		{
			child = XmlDocument.CreateElement(element);
			child.SetAttribute("Name", name);
			parent.AppendChild(child);
		}
		return child;
	}
}

/// <summary>
/// Several styles documents read in order: the structure is the first (master) document's, and
/// values, definitions and titles come from the first document that has them.
/// </summary>
public class XmlComputedStylesDocument
{
	private readonly List<XmlStylesDocument> _documents;

	public XmlComputedStylesDocument(params XmlStylesDocument[] documents)
	{
		_documents = documents.Where(x => x != null).ToList();
		if (_documents.Count == 0)
			_documents.Add(new XmlStylesDocument());
	}

	public XmlStylesDocument MasterDocument
	{
		get { return _documents[0]; }
	}

	private static List<string> Names(XmlNode parent, string element)
	{
		return parent == null ? new List<string>() : parent.ChildNodes.OfType<XmlElement>().Where(x => x.Name == element).Select(x => x.GetAttribute("Name")).ToList();
	}

	public List<string> CollectTags()
	{
		return Names(MasterDocument.Styles, "Style");
	}

	public List<string> CollectClasses(string tag)
	{
		return Names(MasterDocument.LookupStyle(new XmlStyleSelector(tag, null)), "Class");
	}

	public void CollectProperties(XmlStyleSelector sel, StringList list, bool inherited)
	{
		list.AddRange(Names(MasterDocument.LookupStyleOrClass(sel), "Property"));
	}

	public string LookupString(XmlStyleSelector sel, string name)
	{
		foreach (XmlStylesDocument doc in _documents)
		{
			string value = doc.LookupProperty(doc.LookupStyleOrClass(sel), name)?.InnerText;
			if (!string.IsNullOrEmpty(value))
				return value;
		}
		return null;
	}

	/// <summary>
	/// The first property element of that name, in whatever style or class it stands.
	/// </summary>
	public XmlNode LookupPropertyDefinition(string name)
	{
		return _documents.Select(doc => doc.XmlDocument.SelectNodes("//Property").OfType<XmlElement>().FirstOrDefault(x => x.GetAttribute("Name") == name)).FirstOrDefault(x => x != null);
	}

	public XmlNode LookupStyleClass(XmlStyleSelector sel)
	{
		return _documents.Select(doc => doc.LookupStyleClass(sel)).FirstOrDefault(x => x != null);
	}

	public string GetStyleTitle(XmlStyleSelector sel)
	{
		return Title(_documents.Select(doc => doc.LookupStyle(new XmlStyleSelector(sel.Tag, null))).FirstOrDefault(x => x != null), sel.Tag);
	}

	public string GetStyleClassTitle(XmlStyleSelector sel)
	{
		return Title(LookupStyleClass(sel), sel.Class);
	}

	private static string Title(XmlNode node, string name)
	{
		string title = (node as XmlElement)?.GetAttribute("Title");
		return string.IsNullOrEmpty(title) ? name : title;
	}

	/// <summary>
	/// Nothing is cached here: every lookup reads the documents as they are.
	/// </summary>
	public void Recompute()
	{
	}
}
