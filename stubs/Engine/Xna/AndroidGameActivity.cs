// Stand-in for MonoGame's AndroidGameActivity: the activity a game runs in; it becomes Game.Activity when created.
using Android.OS;

namespace Microsoft.Xna.Framework
{
	public class AndroidGameActivity : Android.App.Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Game.Activity = this;
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (Game.Instance != null) Game.Instance.SetActive(true);
		}

		protected override void OnPause()
		{
			base.OnPause();
			if (Game.Instance != null) Game.Instance.SetActive(false);
		}
	}
}
