using System;
using System.IO;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework.Graphics;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.PhoneService;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// Images, buttons, sound effects and screenshots for the screens.
	/// </summary>
	public static class UIHelper
	{
		#region Images

		/// <summary>
		///   content path of an image: a bare name is one of the "controls" images
		/// </summary>
		public static string CI(string imageName)
		{
			return imageName.IndexOf('/') < 0 ? "controls/" + imageName : imageName;
		}

		/// <summary>
		///   loads the texture from the content files even after the caches were emptied
		/// </summary>
		public static Texture2D ForceLoadTexture(string textureName)
		{
			return CCContentManager.SharedContentManager.Load<Texture2D>(textureName);
		}

		#endregion

		#region Buttons

		/// <summary>
		/// A w x h button centred at x, y, its image stretched to fill it, with an optional title.
		/// </summary>
		public static CDControlButton CreateFixedSizeButton(string bgSprite, float w, float h, float x = 0, float y = 0, string text = null)
		{
			var button = new CDControlButton(CreateLabel(text), CreateBackground(bgSprite), w, h);
			button.Position = new CCPoint(x, y);
			return button;
		}

		/// <summary>
		/// As above, with the title kept inside labelPaddingPct (percent of the button) and
		/// right-aligned when asked, beside a picture in the button image.
		/// </summary>
		public static CDControlButton CreateFixedSizeButton(string bgSprite, float w, float h, float x, float y, string text, CCSize labelPaddingPct, bool isRightAlign)
		{
			var button = new CDControlButton(CreateLabel(text), CreateBackground(bgSprite), w, h, labelPaddingPct, isRightAlign);
			button.Position = new CCPoint(x, y);
			return button;
		}

		public static CDControlButton CreateSquareSizeButton(string bgSprite, float wh, float x, float y)
		{
			return CreateFixedSizeButton(bgSprite, wh, wh, x, y);
		}

		private static CCScale9Sprite CreateBackground(string bgSprite)
		{
			var sprite = new CCScale9SpriteFile(CI(bgSprite));
			sprite.CapInsets = new CCRect(0f, 0f, sprite.ContentSize.Width, sprite.ContentSize.Height);
			return sprite;
		}

		private static CCLabelBMFont CreateLabel(string text)
		{
			return new CCLabelBMFont(text ?? "", "fonts/std-main-font-export.fnt");
		}

		#endregion

		#region Sounds

		public static void PlayEffect(string effectFile)
		{
			if (CDContext.Settings.IsSoundOn)
			{
				CCSimpleAudioEngine.SharedEngine.PlayEffect(effectFile);
			}
		}

		#endregion

		#region Screenshot

		/// <summary>
		/// Draws the car on the screenshot background at screen size, with the player's name, and
		/// saves the picture in the phone's pictures.
		/// </summary>
		public static void TakeScreenshot(BaseSceneLayer layer, Vehicle vehicle, string playerName)
		{
			var size = CCDirector.SharedDirector.WinSize;
			var panel = new VehicleScreenshotPanel(vehicle, playerName, size);

			var texture = new CCRenderTexture((int)size.Width, (int)size.Height);
			texture.Begin();
			panel.Visit();
			texture.End();

			using (var stream = new MemoryStream())
			{
				texture.SaveToStream(stream, CCImageFormat.Png);
				stream.Position = 0;
				PhoneServiceHelper.PhoneService.SaveImageToMedia(stream, "screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
			}

			layer.ShowToastMessage(CDRes.main_screenshot_taken);
		}

		#endregion
	}
}
