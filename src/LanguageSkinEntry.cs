/*
 * One editable row of the skin: a selector and property pair with its string value, display name
 * and output labels. Title and Value raise change notifications.
 */
namespace TELTATRO.CatapultLanguageSkinKit;

using TELTATRO.CoreKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlStylesKit;

public class LanguageSkinEntry : ViewModelBase, ILanguageSkinEntry
{
	private string _title;
	public string Title
	{
		get { return _title; }
		internal set { _title = value; OnPropertyChanged("Title"); }
	}

	public string Name { get; internal set; }

	public string Property { get; internal set; }

	private string _value;
	public string Value
	{
		get { return _value; }
		set { SetProperty("Value", _value, value, x => _value = x); }
	}

	internal XmlStyleSelector Selector;
	public string SelectorString
	{
		// Together with Property, this string identifies an entry, both for merging duplicates and
		// for matching find results.
		get { return Selector.ToString(); }
	}
}
