/*
 * Builds one ladder row as a node of labels laid across the column widths the layer passes in, and
 * raises ItemTapped with its player when the row's button is tapped. A header row shows the
 * GetHeaders captions and has no background. A data row draws a stretched background sprite, five
 * value labels from GetColumnValue and a button in the sixth column. The my-player flag picks the
 * other background and the main font.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers
{
	using Microsoft.Xna.Framework;
	using Zenvodor.CrazyDrivingBase.Common;
	using Zenvodor.CrazyDrivingBase.Online.Entity;
	using Zenvodor.CrazyDrivingBase.Scenes.Controls;
	using Zenvodor.CrazyDrivingBase.Res.Strings;
	using Cocos2D;
	using Zenvodor.Common.Cocos2d.Controls;
	
	public class LadderPlayersListItem: CCNode
	{
		#region Susbcribe item events
		
		public delegate void ItemTappedDelegate(LadderPlayersSingleResult item);
		public event ItemTappedDelegate ItemTapped;
		
		#endregion
		
		#region Variables
		
		public LadderPlayersSingleResult Player {get; set;}
		
		#endregion
		
		#region Constructor
		
		public LadderPlayersListItem(LadderPlayersSingleResult player, float itemWidth, float itemHeight, float[] columnsWidths, float columnsMarginX, bool isHeader, bool isMyPlayer): base()
		{
			// Player may be null only for a header row, because data rows read its fields in
			// GetColumnValue.
			this.Player = player;
			
			this.CreateContents(itemWidth, itemHeight, columnsWidths, columnsMarginX, isHeader, isMyPlayer);
		}

		#endregion
		
		#region Contents methods
		
		private void CreateContents(float itemWidth, float itemHeight, float[] columnsWidths, float columnsMarginX, bool isHeader, bool isMyPlayer)
		{
			this.ContentSize = new CCSize(itemWidth, itemHeight);
			
			//-- Background --//
			
			if (!isHeader)
			{
				string resourceName = "controls/ladder_pl_bg2";
				if (isMyPlayer)
					resourceName = "controls/ladder_pl_bg";
				
				CCSprite bg = new CCSprite(UIHelper.CI(resourceName));
				bg.Position = new CCPoint(itemWidth / 2, itemHeight / 2);
				// Scaling width and height separately stretches the sprite to fill the row
				// exactly, whatever the size of its texture.
				bg.ScaleX = itemWidth / bg.ContentSize.Width;
				bg.ScaleY = itemHeight / bg.ContentSize.Height;
				this.AddChild(bg);
			}
			
			//--------------------//
			
			string[] headers = this.GetHeaders();
			
			float posX = 0;
			float posY = itemHeight / 2;
			// Controls take 70% of the row height; for a row 46.08 high that is about 32.26.
			float controlHeight = itemHeight - itemHeight / 100 * 30;
			
			for (int i = 0; i < columnsWidths.Length; i++)
			{
				float controlWidth = columnsWidths[i];
				
				if (isHeader)
				{
					// headers has six entries, so header mode needs no more than six column
					// widths.
					CCLabelBMFontFit lbl = new CCLabelBMFontFit(headers[i], "fonts/std-main-font-export.fnt", controlWidth, controlHeight);
					lbl.AnchorPoint = new CCPoint(0, 0.5f);
					lbl.Position = new CCPoint(posX, posY);
					this.AddChild(lbl);
				}
				else
				{
					// Columns 0 to 4 are text, and any later column becomes the player button.
					if (i < 5)
					{
						string fontName = "fonts/std-text-font-export.fnt";
						if (isMyPlayer)
							fontName = "fonts/std-main-font-export.fnt";
						
						CCLabelBMFontFit lbl = new CCLabelBMFontFit(this.GetColumnValue(i), fontName, controlWidth, controlHeight);
						lbl.AnchorPoint = new CCPoint(0, 0.5f);
						lbl.Position = new CCPoint(posX, posY);
						this.AddChild(lbl);
					}
					else
					{
						// The button's x is set half the control height in from the column's left
						// edge.
						CDControlButton btnPlayer = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_player"), controlWidth, controlHeight, posX + controlHeight / 2, posY, " ");
						btnPlayer.OnButtonTap += new CCButtonTapDelegate(btnPlayer_OnButtonTap);
						
						this.AddChild(btnPlayer);
					}
				}
				
				// The margin is added after each column, so with six columns the row spans the six
				// widths plus five margins.
				posX = posX + columnsWidths[i] + columnsMarginX;
			}
		}

		/// <summary>
		/// Listeners get this row's Player. The header row has no button, so it never raises the
		/// event.
		/// </summary>
		private void btnPlayer_OnButtonTap(object sender)
		{
			if (this.ItemTapped != null)
				this.ItemTapped(this.Player);
		}
		
		private string GetColumnValue(int i)
		{
			// A rank of 7 shows as "7.", and indexes above 4 return an empty string.
			if (i == 0)
				return this.Player.PlayerRank.ToString() + ".";
			else if (i == 1)
				return this.Player.PlayerName;
			else if (i == 2)
				return CDHelper.FormatValue(this.Player.PointsAmount);
			else if (i == 3)
				return CDHelper.FormatValue(this.Player.CountWon);
			else if (i == 4)
				return CDHelper.FormatValue(this.Player.CountLost);
			
			return "";
		}
		
		private string[] GetHeaders()
		{
			return new string[] {CDRes.ladders_rank, CDRes.ladders_player, 
				CDRes.ladders_points, CDRes.ladders_won, 
				CDRes.ladders_lost, " " };
		}

		#endregion
	}
}
