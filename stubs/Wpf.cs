// Stand-in for the two WPF types the kit calls (System.Windows.Application and its Dispatcher).
// No WPF view waits here, so BeginInvoke runs the delegate at once.
namespace System.Windows
{
	using System.Windows.Threading;

	public class Application
	{
		public static Application Current { get; } = new Application();

		public Dispatcher Dispatcher { get; } = new Dispatcher();
	}
}

namespace System.Windows.Threading
{
	public enum DispatcherPriority
	{
		ContextIdle = 3
	}

	public class Dispatcher
	{
		public object BeginInvoke(Delegate method, DispatcherPriority priority, params object[] args)
		{
			return method.DynamicInvoke(args);
		}
	}
}
