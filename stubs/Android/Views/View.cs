// Stand-in for Android.Views.View: the view an activity shows (the game's surface).
namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View() { }
		public View(Android.Content.Context context) { Context = context; }

		public Android.Content.Context Context { get; private set; }
	}
}
