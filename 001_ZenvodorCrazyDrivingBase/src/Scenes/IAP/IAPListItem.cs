/*
 * Builds one tappable product tile. A button sized to the tile holds a stretched background, an
 * optional icon, and name, description and price labels. The button's tap is forwarded as
 * ItemTapped with the tile's product. All layout is computed once from the tile size given by the
 * list.
 */
using System;
using System.Linq;

using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.IAP;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.Common.Services.Store;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Scenes.IAP
{
    public class IAPListItem : CCNode
    {
        public delegate void ItemTappedDelegate(ProductListingBase product);
        public event ItemTappedDelegate ItemTapped;

        public ProductListingBase Product { get; set; }

        private CDControlButton btn;

        public IAPListItem(ProductListingBase product, float itemWidth, float itemHeight)
            : base()
        {
            this.Product = product;

            CreateContents(itemWidth, itemHeight);

            // Subscribes after CreateContents, because that is where the button is created.
            this.btn.OnButtonTap += IAPListItem_OnButtonTap;
        }

        void IAPListItem_OnButtonTap(object sender)
        {
            if (ItemTapped != null)
            {
                ItemTapped(this.Product);
            }
        }

        private void CreateContents(float itemWidth, float itemHeight)
        {
            this.ContentSize = new CCSize(itemWidth, itemHeight);

            this.btn = UIHelper.CreateFixedSizeButton("backgrounds/bg-empty", itemWidth, itemHeight, 0, 0);
            this.AddChild(btn);

            #region Panel

            {
                var panel = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
                panel.Position = new CCPoint(itemWidth / 2, itemHeight / 2);

                // Scales each axis separately so the background fills the tile exactly.
                panel.ScaleX = itemWidth / panel.ContentSize.Width;
                panel.ScaleY = itemHeight / panel.ContentSize.Height;

                btn.AddChild(panel);
            }

            #endregion

            #region Image

            // Uses 8% corner margins. The icon box is 28% of the inner width and 90% of the inner
            // height, and the smaller of the two sets the icon size. For a 319.2x107.52 tile the
            // box is 75.08 by 81.29, so the icon is 75.08.
            var cornerMarginX = itemWidth / 100f * 8;
            var cornerMarginY = itemHeight / 100f * 8;

            var imgWidth = ((itemWidth - cornerMarginX * 2) / 100f * 28f);
            var imgHeight = ((itemHeight - cornerMarginY * 2) / 100f * 90f);

            var minSign = Math.Min(imgWidth, imgHeight);

            var image = IAPHelper.GetProductIcon(this.Product);
            // Without an icon name nothing is drawn, but the text still starts after the minSign
            // slot.
            if (!string.IsNullOrEmpty(image))
            {
                var img = new CCSprite(UIHelper.CI("iap/" + image));
                // Scales by width only, so the icon's height follows its own aspect ratio.
                img.Scale = minSign / img.ContentSize.Width;
                img.AnchorPoint = new CCPoint(0, 0.5f);
                img.Position = new CCPoint(cornerMarginX, itemHeight / 2);
                btn.AddChild(img);
            }

            #endregion

            #region Title

            {
                var spaceX = itemWidth / 100f * 2;

                var marginY = 0f;

                // The text column starts after the icon slot plus 2% spacing and ends at the right
                // corner margin.
                var startX = cornerMarginX + minSign + spaceX;
                var startY = itemHeight - cornerMarginY;
                var width = itemWidth - cornerMarginX - startX;
                
                #region Name

                var height = itemHeight / 100f * 33f;

                var lbl = new CCLabelBMFontFit(IAPHelper.GetProductName(this.Product), "fonts/std-main-font-export.fnt",
                    width, height);
                lbl.AnchorPoint = new CCPoint(0, 1);
                lbl.Position = new CCPoint(startX, startY);

                btn.AddChild(lbl);
                #endregion

                // The description sits directly below the name's measured pixel height, with no
                // gap because marginY is 0.
                startY -= lbl.ContentSizeInPixels.Height;
                startY -= marginY;

                #region Description

                height = itemHeight / 100f * 22f;

                var bg = new CCLabelBMFontFit((string.IsNullOrEmpty(this.Product.Description) ? " " : this.Product.Description), "fonts/std-main-font-export.fnt",
                    width, height);
                bg.AnchorPoint = new CCPoint(0, 1);
                bg.Position = new CCPoint(startX, startY);

                btn.AddChild(bg);
                #endregion

                #region Price
                // The price is anchored at the bottom-right inner corner and reuses the text
                // column width as its maximum.
                startX = itemWidth - cornerMarginX;
                startY = cornerMarginY;

                height = itemHeight / 100f * 30f;

                var lblAmt = new CCLabelBMFontFit((string.IsNullOrEmpty(this.Product.FormattedPrice) ? " " : this.Product.FormattedPrice), "fonts/std-main-font-export.fnt",
                    width, height);
                lblAmt.AnchorPoint = new CCPoint(1, 0);
                lblAmt.Position = new CCPoint(startX, startY);
                lblAmt.Color = new CCColor3B(255, 228, 0);

                btn.AddChild(lblAmt);
                #endregion
                
            }

            #endregion
        }
    }
}
