/*
 * Declares a command type with an empty constructor and no members of its own.
 */
namespace TELTATRO.CatapultLanguageSkinKit;

using TELTATRO.AppKit;
using TELTATRO.CommonInterfacesKit;

public class LanguageSkinAddTargetCommand : Command
{
	public LanguageSkinAddTargetCommand()
	{
	}
}
