// Stand-in for Android.App.Application (the app's context) and Android.App.Service / IntentService.
namespace Android.App
{
	public class Application : Android.Content.Context
	{
		private static readonly Application context = new Application();

		public static Android.Content.Context Context { get { return context; } }
	}

	public class Service : Android.Content.Context { }

	public abstract class IntentService : Service { }
}
