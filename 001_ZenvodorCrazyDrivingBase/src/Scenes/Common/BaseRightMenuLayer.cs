/*
 * Builds right-hand columns of buttons that slide in from one screen width beyond the right edge
 * and slide back out. Each Create...Buttons method resets its three parallel lists and calls
 * CreateMenuButton for each text. That call appends the button, its in-animation and its
 * out-animation at the same index, so StartAnimationsIn and StartAnimationsOut can walk the lists
 * in step. Every button forwards taps to the abstract OnButtonTap, and the main buttons first
 * slide in when the enter transition finishes.
 */
using System;
using System.Collections.Generic;

using Cocos2D;

using Microsoft.Xna.Framework;

using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
	public abstract class BaseRightMenuLayer : BaseTitleBarLayer
	{
		/// <summary>
		/// Sub-menu buttons are tagged 100 plus their index and main buttons just their index, so a
		/// tap handler can tell the two menus apart by tag.
		/// </summary>
		protected const int IDX_SUBMENU_BUTTONS = 100;
		protected const int MENU_TAG = 850;
		/// <summary>
		/// Tags of the container nodes; the sub-menu tag lets CreateSubMenuButtons remove the
		/// previous sub-menu before it builds a new one.
		/// </summary>
		protected const int SUB_MENU_TAG = 851;

		/// <summary>
		/// Makes the entry animation run once, even if the transition callback fires again.
		/// </summary>
		protected bool isEntered = false;

		protected List<CDControlButton> buttons;
		protected List<CCActionInterval> buttonsAnimsIn;
		protected List<CCActionInterval> buttonsAnimsOut;

		protected List<CDControlButton> subButtons;
		protected List<CCActionInterval> subButtonsAnimsIn;
		protected List<CCActionInterval> subButtonsAnimsOut;

		protected abstract void OnButtonTap(object sender);

		public override void OnEnterTransitionDidFinish()
		{
			base.OnEnterTransitionDidFinish();

			if (!isEntered)
			{
				isEntered = true;

				StartAnimationsIn(false);
			}
		}

		protected void StartAnimationsIn(bool isSubButtons)
		{
			try
			{
				if (!isSubButtons)
				{
					if (buttons != null)
					{
						for (int i = 0; i < buttons.Count; i++)
						{
							// Both stored actions are stopped before one is rerun, so an
							// unfinished slide-out cannot fight the slide-in; exceptions go to the
							// common error handler.
							buttons[i].StopAction(buttonsAnimsIn[i]);
							buttons[i].StopAction(buttonsAnimsOut[i]);
							buttons[i].RunAction(buttonsAnimsIn[i]);
						}
					}
				}
				else
				{
					if (subButtons != null)
					{
						for (int i = 0; i < subButtons.Count; i++)
						{
							subButtons[i].StopAction(subButtonsAnimsIn[i]);
							subButtons[i].StopAction(subButtonsAnimsOut[i]);
							subButtons[i].RunAction(subButtonsAnimsIn[i]);
						}
					}
				}
			}
			catch (Exception e)
			{
				CDHelper.HandleCommonError(e, this);
			}
		}

		protected void StartAnimationsOut(bool isSubButtons)
		{
			try
			{
				if (!isSubButtons)
				{
					if (buttons != null)
					{
						for (int i = 0; i < buttons.Count; i++)
						{
							buttons[i].StopAction(buttonsAnimsIn[i]);
							buttons[i].StopAction(buttonsAnimsOut[i]);
							buttons[i].RunAction(buttonsAnimsOut[i]);
						}
					}
				}
				else
				{
					if (subButtons != null)
					{
						for (int i = 0; i < subButtons.Count; i++)
						{
							subButtons[i].StopAction(subButtonsAnimsIn[i]);
							subButtons[i].StopAction(subButtonsAnimsOut[i]);
							subButtons[i].RunAction(subButtonsAnimsOut[i]);
						}
					}
				}
			}
			catch (Exception e)
			{
				CDHelper.HandleCommonError(e, this);
			}
		}

		/// <summary>
		/// Main-menu variant: buttons start 3% from the top, wait 0.5 s plus the stagger, take 1.3
		/// s to settle, and the container gets no tag.
		/// </summary>
		protected void CreateMainMenuButtons(float heightPct, params string[] texts)
		{
			CCNode menu = new CCNode();

			buttons = new List<CDControlButton>();
			buttonsAnimsIn = new List<CCActionInterval>();
			buttonsAnimsOut = new List<CCActionInterval>();

			foreach (var text in texts)
			{
				menu.AddChild(CreateMenuButton(false, 0.5f, heightPct, text, 1.3f, true, false));
			}

			AddChild(menu);
		}

		protected void CreateMenuButtons(float heightPct, params string[] texts)
		{
			CreateMenuButtons(heightPct, false, texts);
		}

		/// <summary>
		/// Standard menu: 19% top padding, 0.1 s base delay, 1 s slide, and the container is tagged
		/// MENU_TAG.
		/// </summary>
		protected void CreateMenuButtons(float heightPct, bool supportDisabled, params string[] texts)
		{
			CCNode menu = new CCNode();

			buttons = new List<CDControlButton>();
			buttonsAnimsIn = new List<CCActionInterval>();
			buttonsAnimsOut = new List<CCActionInterval>();

			foreach (var text in texts)
			{
				menu.AddChild(CreateMenuButton(false, 0.1f, heightPct, text, 1.0f, false, supportDisabled));
			}

			menu.Tag = MENU_TAG;

			AddChild(menu);
		}

		protected void CreateSubMenuButtons(float heightPct, params string[] texts)
		{
			CreateSubMenuButtons(heightPct, false, texts);
		}

		protected void CreateSubMenuButtons(float heightPct, bool supportDisabled, params string[] texts)
		{
			CCNode menu = new CCNode();

			if ((subButtons != null) && (subButtons.Count > 0))
			{
				RemoveChildByTag(SUB_MENU_TAG, true);
			}

			subButtons = new List<CDControlButton>();
			subButtonsAnimsIn = new List<CCActionInterval>();
			subButtonsAnimsOut = new List<CCActionInterval>();

			foreach (var text in texts)
			{
				menu.AddChild(CreateMenuButton(true, 0.5f, heightPct, text, 1f, false, supportDisabled));
			}

			menu.Tag = SUB_MENU_TAG;

			AddChild(menu);
		}

		protected CCNode CreateMenuButton(bool isSubButton, float baseDelay, float heightPct, string text)
		{
			return CreateMenuButton(isSubButton, baseDelay, heightPct, text, 1f, false, false);
		}

		protected CCNode CreateMenuButton(
			bool isSubButton, float baseDelay, float heightPct, string text, float moveInDuration, bool alignTop, bool supportDisabled)
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			float paddingX = (winSize.Width / 100.0f) * 2f;
			float paddingY = (winSize.Height / 100.0f) * 1f;

			float topPaddingY = (winSize.Height / 100.0f) * (alignTop ? 3f : 19f);
			float width = (winSize.Width / 100.0f) * 34f;
			float height = (winSize.Height / 100.0f) * heightPct;

			// The list for the chosen menu must already exist, so a Create...Buttons method has to
			// run first; the current count becomes the new button's index.
			int count = isSubButton ? subButtons.Count : buttons.Count;
			int tag = isSubButton ? IDX_SUBMENU_BUTTONS + count : count;

			// For an 800x480 window and heightPct 10, rows are 48 high with 4.8 padding under a
			// 91.2 top padding, so index 2 has its top at 480 - 91.2 - 2 * 52.8 = 283.2.
			float posY = winSize.Height - topPaddingY - (height + paddingY) * count;

			string texture = "std_button_green";
			// Colour cycles by index: 0 and 4 are blue, 3 and 6 orange, 2 and 10 red, and 1, 5 and
			// 7 green.
			if (count % 4 == 0)
			{
				texture = "std_button_blue";
			}
			else if (count % 3 == 0)
			{
				texture = "std_button_orange";
			}
			else if (count % 2 == 0)
			{
				texture = "std_button_red";
			}

			var sprite = new CCScale9SpriteFile("controls/" + texture);

			sprite.CapInsets = new CCRect(0f, 0f, sprite.ContentSize.Width, sprite.ContentSize.Height);

			var label = new CCLabelBMFont(text, "fonts/std-main-font-export.fnt");

			var button = new CDControlButton(label, sprite, width, height);

			button.OnButtonTap += this.OnButtonTap;

			button.AnchorPoint = new CCPoint(1f, 1f);
			// With the top-right anchor, the resting right edge is 2% in from the screen edge; the
			// start point is one full screen width further right, off screen.
			button.Position = new CCPoint(winSize.Width - paddingX + winSize.Width, posY);
			button.Tag = tag;

			// Staggered entry: with base delay 0.5, index 0 starts at 0.5 s and index 2 at 0.9 s;
			// the exit waits 0.1 s per index, then a 0.4 s move goes back off screen.
			float inDelay = baseDelay + count * 0.2f;

			var interval = new CCDelayTime(inDelay);
			var move = new CCMoveTo(moveInDuration, new CCPoint(winSize.Width - paddingX, posY));
			var easeMove = new CCEaseElasticOut(move);

			var seq = new CCSequence(interval, easeMove);

			float outDelay = count * 0.1f;

			var interval2 = new CCDelayTime(outDelay);
			var move2 = new CCMoveTo(0.4f, new CCPoint(winSize.Width - paddingX + winSize.Width, posY));
			var easeMove2 = new CCEaseBackIn(move2);

			var seq2 = new CCSequence(interval2, easeMove2);

			if (supportDisabled)
			{
				// The sprite variable is reused only after the button has taken the normal
				// background; this new sprite shows in the disabled state.
				sprite = new CCScale9SpriteFile(UIHelper.CI("controls/std_button_disabled"));
				sprite.CapInsets = new CCRect(0f, 0f, sprite.ContentSize.Width, sprite.ContentSize.Height);

				button.SetBackgroundSpriteForState(sprite, CCControlState.Disabled);
			}

			if (!isSubButton)
			{
				buttons.Add(button);
				buttonsAnimsIn.Add(seq);
				buttonsAnimsOut.Add(seq2);
			}
			else
			{
				subButtons.Add(button);
				subButtonsAnimsIn.Add(seq);
				subButtonsAnimsOut.Add(seq2);
			}

			return button;
		}
	}
}
