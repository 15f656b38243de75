// Stand-in for the host application's TELTATRO.CommonInterfacesKit: the members the kit calls
// through these interfaces, nothing more.
namespace TELTATRO.CommonInterfacesKit;

public interface ILanguageSkinEntry
{
	string Property { get; }
	string SelectorString { get; }
}

public interface ILanguageSkinViewModel
{
}

public interface IPaneView
{
}
