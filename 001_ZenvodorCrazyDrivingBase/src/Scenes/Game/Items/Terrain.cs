/*
 * Turns a list of hill key points into the drawn ground of a level and the Farseer physics that
 * matches it, working in pixels for drawing and dividing by 32 for physics. SetKeyPoints stores
 * the points, bridges and pickups, allocates the vertex buffers and builds the start and end
 * walls; it has to run before GetVehicleStartPosition or UpdateOffsetAndScale, which read the key
 * points. Each camera change goes through UpdateOffsetAndScale into ResetHillVertices, which picks
 * the key points near the view, rebuilds the hill and path strips and the border line, and adds or
 * removes bridge and pickup sprites that enter or leave that range. ResetBox2DBody then swaps the
 * static ground chain and adds bodies for newly shown bridges and pickups. Update copies bridge
 * plank bodies onto their sprites each frame, and two collision callbacks award pickups and latch
 * IsEndReached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Services.Logging;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
    /// <summary>
    /// A scene node that owns both the drawn terrain and its physics bodies; positions kept for
    /// drawing are node pixels, and physics positions are those pixels divided by 32.
    /// </summary>
    public class Terrain : CCNode
    {
        //MAX hill keyPoints
        const int kMaxHillKeyPoints = 2000;

        //How many pixels to use for each hill keyPoint
        //It helps represent the more "horizontal" hills
        const int kHillSegmentWidth = 20;

        //Max hill vertices
        const int kMaxHillVertices = 4000; //condensed form,MAX=4*2(x-y)*SEG_MAX

        //Max border vertices
        const int kMaxBorderVertices = 800; //loops,MAX<50

        //bridge
        const float bridgeItemWidthBase = 44f;
        /// <summary>
        /// Plank sprite height in pixels; halved and divided by 32 it is also the half-height of
        /// each plank's physics box, 0.3125.
        /// </summary>
        const float bridgeItemHeight = 20f;
        /// <summary>
        /// Each plank sprite is stretched this many pixels past its plank on both sides, so a 44 px
        /// plank is drawn 52 px wide and neighbouring sprites overlap.
        /// </summary>
        const float bridgeItemOffsetX = 4f; //so kinda sprites wide width will match actual px

        //special item
        const float specialItemSize = 50f;

        //wall
        const float finishWallWidth = 1f;

        //box2d
        const int box2dOffsetY = 2;

        //path terrain
        const float pathBaseHeight = 16f;

        /// <summary>
        /// Used only to call BoostVehicle when a speed pickup is hit.
        /// </summary>
        GameLayer parent;
        
        /// <summary>
        /// Physics world that every body made here is added to and removed from.
        /// </summary>
        World _world;
        /// <summary>
        /// Static chain along the visible ground; replaced on every rebuild of the visible window.
        /// </summary>
        Body _body;
        /// <summary>
        /// Wall at the first key point; its X, in physics units, is what MinX reports.
        /// </summary>
        Body _startWall;
        /// <summary>
        /// Wall placed one camera width, at the smallest camera scale, before the last key point.
        /// </summary>
        Body _endWall;
        /// <summary>
        /// Sensor 10 units before the end wall; MaxX reports its X and a vehicle contact with it
        /// sets IsEndReached.
        /// </summary>
        Body _endSensor;
        /// <summary>
        /// Both lists are the caller's own objects; this class writes visibility, sprites and
        /// bodies into their entries.
        /// </summary>
        List<BridgePoints> bridges;
        /// <summary>
        /// Pickup sensors identify their entry by its index in this list, so the order must not
        /// change after SetKeyPoints.
        /// </summary>
        List<SpecialPoints> specialPoints;

        //friction of terrain
        float _friction;

        /// <summary>
        /// Plank width last chosen for a bridge; it is rewritten for each bridge that comes into
        /// view, so later code reads each bridge's own ItemWidth instead.
        /// </summary>
        float bridgeItemWidth = bridgeItemWidthBase;

        #region Width Offset (Repositioning)

        /// <summary>
        /// Horizontal camera offset in screen pixels; divided by Scale it gives the terrain x that
        /// the window search measures from.
        /// </summary>
        float _offsetX;
        /// <summary>
        /// Range of key points currently built into the vertex buffers; _toKeyPointI is inclusive.
        /// </summary>
        int _fromKeyPointI;
        int _toKeyPointI;
        /// <summary>
        /// Range used by the last build. Starting at -1 forces the first ResetHillVertices call to
        /// build, and matching values later skip the whole rebuild.
        /// </summary>
        int prevFromKeyPointI = -1;
        int prevToKeyPointI = -1;

        /// <summary>
        /// Stays at (0, 0) until GenerateLimitsWalls sets it, and CheckFinishLineVisible does
        /// nothing while its X is not positive.
        /// </summary>
        CCPoint finishLinePosition;
        /// <summary>
        /// Created once when the finish line first falls in view; this class never removes it.
        /// </summary>
        CCSprite finishLineSprite;

        #endregion

        #region HillKeyPoints, Hills, Path, and Border Vertices

        // hills keyPoints
        CCPoint[] _hillKeyPoints;

        // Max/Actual number of vertices
        int _nHillVertices;

        // vertices for visible area
        CCPoint[] _hillVertices;

        // texCoords for visible area
        CCPoint[] _hillTexCoords;

        // Path Vertices
        CCPoint[] _pathVertices;

        // Path TexCoords
        CCPoint[] _pathTexCoords;

        // Max/Actual amount of border vertices
        int _nBorderVertices;

        // border vertices for for visible area
        CCPoint[] _borderVertices;

        #endregion

        /// <summary>
        /// Latches true on the first vehicle contact with the end sensor; cleared only by ResetGame
        /// or SetKeyPoints.
        /// </summary>
        public bool IsEndReached { get; set; }

        /// <summary>
        /// Content names are kept so the textures can be loaded again later if an earlier load left
        /// them null.
        /// </summary>
        string TextureName;
        string PathTextureName;

        Texture2D Texture;
        Texture2D PathTexture;

        /// <summary>
        /// Only loads the textures and schedules Update; the terrain has no key points, buffers or
        /// bodies until SetKeyPoints is called.
        /// </summary>
        public Terrain(GameLayer parent, string textureName, string pathTextureName, World world, float friction)
        {
            this.parent = parent;

            TextureName = textureName;
            PathTextureName = pathTextureName;

            _world = world;
            _friction = friction;

            EnsureTexturesInitialized();

            // Makes Update run every frame so bridge sprites follow their plank bodies.
            ScheduleUpdate();
        }

        /// <summary>
        /// Loads each texture only while it is still null, so the calls from Draw and
        /// ResetHillVertices cost nothing once both are loaded and retry a load that gave null.
        /// </summary>
        void EnsureTexturesInitialized()
        {
            if (Texture == null)
            {
                Texture = UIHelper.ForceLoadTexture(TextureName);
            }
            if (PathTexture == null)
            {
                PathTexture = UIHelper.ForceLoadTexture(PathTextureName);
            }
        }

        /// <summary>
        /// Clears only the end flag; walls, bridges and pickups keep their state, including pickups
        /// already collected.
        /// </summary>
        public void ResetGame()
        {
            IsEndReached = false;
        }

        /// <summary>
        /// X of the start wall in physics units (pixels / 32), or 0 before SetKeyPoints has built
        /// the walls.
        /// </summary>
        public float MinX
        {
            get
            {
                if (_startWall != null)
                {
                    return _startWall.Position.X;
                }

                return 0f;
            }
        }

        /// <summary>
        /// X of the end sensor in physics units, 10 units (320 px) before the end wall, or 0 before
        /// the walls exist.
        /// </summary>
        public float MaxX
        {
            get
            {
                if (_endSensor != null)
                {
                    return _endSensor.Position.X;
                }

                return 0f;
            }
        }

        /// <summary>
        /// Returns a pixel position one vehicle width in from the left and one vehicle width above
        /// the first key point; a width of 100 with a first key point at y 300 gives (100, 400).
        /// Needs SetKeyPoints first.
        /// </summary>
        public CCPoint GetVehicleStartPosition(float vehicleWidth)
        {
            var screenSize = CCDirector.SharedDirector.WinSize;

            var x = vehicleWidth;

            var y = _hillKeyPoints[0].Y + vehicleWidth;

            return new CCPoint(x, y);
        }

        /// <summary>
        /// Installs a level: copies the key points, allocates fresh fixed-size buffers, takes the
        /// caller's bridge and pickup lists, builds the visible window and its bodies, then adds
        /// the walls.
        /// </summary>
        public void SetKeyPoints(
            List<CCPoint> keyPoints,
            List<BridgePoints> bridges,
            List<SpecialPoints> specialPoints)
        {
            #region hillKeyPoints - used for build visible points later

            _hillKeyPoints = keyPoints.ToArray();

            #endregion

            // Hill and path buffers share one counter, _nHillVertices, so all four arrays are
            // sized alike and filled index by index together.
            _hillVertices = new CCPoint[kMaxHillVertices];
            _hillTexCoords = new CCPoint[kMaxHillVertices];

            #region pathHillVertices, pathHillTexCoords - for drawing hill's path

            _pathVertices = new CCPoint[kMaxHillVertices];
            _pathTexCoords = new CCPoint[kMaxHillVertices];

            #endregion

            // The border line collects the curve points that become the ground chain; it holds at
            // most 800 points per window.
            _borderVertices = new CCPoint[kMaxBorderVertices];

            this.bridges = bridges;
            this.specialPoints = specialPoints;

            // A new level starts with the end flag cleared even if the last level was finished.
            IsEndReached = false;

            // Needs the key points and buffers set above, since it reads _hillKeyPoints and both
            // lists.
            ResetHillVertices();

            // Walls come after the first window build and depend only on the first and last key
            // points, not on the window.
            GenerateLimitsWalls();
        }

        /// <summary>
        /// Rebuilds only when the offset or the scale changed; even then ResetHillVertices skips
        /// its work unless the range of key points in view also moved.
        /// </summary>
        public void UpdateOffsetAndScale(float newOffsetX, float newScale)
        {
            if (_offsetX != newOffsetX || this.Scale != newScale)
            {
                if (_offsetX != newOffsetX)
                {
                    _offsetX = newOffsetX;
                }

                if (this.Scale != newScale)
                {
                    this.Scale = newScale;
                }

                ResetHillVertices();
            }
        }

        /// <summary>
        /// Draws two textured strips from the buffers built by ResetHillVertices, the hill fill
        /// first and the path band over it. Both use _nHillVertices because the two sets of arrays
        /// were filled in step.
        /// </summary>
        public override void Draw()
        {
            // A texture that gave null is retried each frame, and a texture still null only skips
            // its own strip.
            EnsureTexturesInitialized();

            // Hills
            if (Texture != null)
            {
                CCDrawingPrimitives.Begin(Texture);
                CCDrawingPrimitives.DrawTexturedPoly(_hillVertices, _hillTexCoords, _nHillVertices);
                CCDrawingPrimitives.End();
            }
            
            // Path
            if (PathTexture != null)
            {
                CCDrawingPrimitives.Begin(PathTexture);
                CCDrawingPrimitives.DrawTexturedPoly(_pathVertices, _pathTexCoords, _nHillVertices);
                CCDrawingPrimitives.End();
            }
        }

        /// <summary>
        /// Works out which key points lie near the view; when that range changed it rebuilds the
        /// hill, path and border vertices, shows or hides bridges, pickups and the finish flag, and
        /// rebuilds the physics through ResetBox2DBody. Needs at least two key points, since the
        /// clamps below fall back to Length - 2.
        /// </summary>
        void ResetHillVertices()
        {
            EnsureTexturesInitialized();
            // Runs before any buffer is read, so a missing texture or array is logged first.
            ReportNullProperties();

            var winSize = CCDirector.SharedDirector.WinSize;

            #region Find out what vertices to draw based on HillKeyPoints

            //Find the beginning of keypoints that will be visible in the layer
            _fromKeyPointI = 0;
            // Moves the start to the last key point whose next point is still left of one eighth
            // of a screen before the view. Example: width 800, scale 1, offset 1000 give a limit
            // of 900, so the start is the last point followed by a point at x 900 or more.
            while (
                (_fromKeyPointI + 1 < _hillKeyPoints.Length) &&
                (_hillKeyPoints[_fromKeyPointI + 1].X < ((_offsetX / Scale) - (winSize.Width / 8) / Scale)))
            {
                _fromKeyPointI++;
            }

            //Find the end of keypoints in the layer based on where it ends
            _toKeyPointI = 0;
            // Stops at the first key point at or past one and a half screens from the view's left
            // edge; with the numbers above the limit is 1000 + 1200 = 2200.
            while (_toKeyPointI < _hillKeyPoints.Length && _hillKeyPoints[_toKeyPointI].X < ((_offsetX / Scale) + winSize.Width * 12 / 8 / Scale))
            {
                _toKeyPointI++;
            }

            // Keeps both indices no later than Length - 2 so that from + 1 and to are always
            // valid; the gap ending at the last key point is therefore never built.
            if (_fromKeyPointI + 1 >= _hillKeyPoints.Length)
            {
                _fromKeyPointI = _hillKeyPoints.Length - 2;
            }
            if (_toKeyPointI + 1 >= _hillKeyPoints.Length)
            {
                _toKeyPointI = _hillKeyPoints.Length - 2;
            }

            // Bottom edge of every hill quad, in pixels.
            var offsetBot = 0f;

            #endregion

            //If to and from points do not match what was used last time, do operation
            if (prevFromKeyPointI != _fromKeyPointI || prevToKeyPointI != _toKeyPointI)
            {
                // Fill hillVertices, hillTexCoords and borderVertices with all the triangles in view
                var hillTexture = Texture;
                var pathTexture = PathTexture;

                // The hill texture's width scales both texture axes of the fill, so it tiles
                // without being stretched.
                var hillTextureWidth = hillTexture.Width;
                var pathTextureWidth = pathTexture.Width;
                // The path band is as tall in pixels as the path texture.
                var pathTextureHeight = pathTexture.Height;

                // Counts restart at zero; the buffers are reused, not cleared, and only the first
                // _nHillVertices and _nBorderVertices entries count.
                _nHillVertices = 0;
                _nBorderVertices = 0;
                #region Fill Hill, Path, and Border Vertices

                //Start drawing points starting from the FromKeyPoint
                var p0 = _hillKeyPoints[_fromKeyPointI];

                //Go to each point until the end and add the triangles vertices needed
                for (int i = _fromKeyPointI + 1; i < _toKeyPointI + 1; ++i)
                {
                    //Get the next path point
                    var p1 = _hillKeyPoints[i];

                    // triangle strip between p0 and p1
                    var hSegments = (int)Math.Floor((p1.X - p0.X) / kHillSegmentWidth);
                    // Each key-point gap is split into pieces about 20 px wide: a 100 px gap gives
                    // 5 pieces with dx 20. A gap under 20 px gives 0 pieces, so it adds only its
                    // start point to the border and no quads. Four vertices per piece cap one
                    // window at 1000 pieces.
                    var dx = (p1.X - p0.X) / hSegments;
                    // da spreads half a cosine period over the gap, so y runs from p0.Y at j = 0
                    // to p1.Y at j = hSegments with a flat slope at both ends.
                    var da = 3.1415927f / hSegments;
                    var ymid = (p0.Y + p1.Y) / 2f;
                    // Example: p0.Y 100 and p1.Y 60 give ymid 80 and ampl 20; j = 0 would give 80
                    // + 20 = 100 and j = hSegments gives 80 - 20 = 60.
                    var ampl = (p0.Y - p1.Y) / 2f;

                    var pt0 = p0;
                    // The border gets each gap's start point plus every curve point, and this line
                    // is what the ground chain body is built from.
                    _borderVertices[_nBorderVertices++] = pt0;

                    for (int j = 1; j < hSegments + 1; ++j)
                    {
                        var pt1 = new CCPoint();

                        pt1.X = p0.X + j * dx;
                        pt1.Y = ymid + ampl * (float)Math.Cos(da * j);
                        _borderVertices[_nBorderVertices++] = pt1;

                        // Each curve piece adds four vertices: bottom-left, bottom-right,
                        // top-left, top-right. The hill quad reaches down to y = 0, while the path
                        // quad spans from pathTextureHeight below the surface up to the surface.
                        _hillVertices[_nHillVertices] = new CCPoint(
                            pt0.X, 
                            offsetBot + 0);
                        // The fill's texture coordinates divide both x and y by the texture width
                        // so the texture keeps its aspect; y is the surface height even for this
                        // bottom vertex.
                        _hillTexCoords[_nHillVertices] = new CCPoint(
                            (pt0.X / hillTextureWidth),
                            (pt0.Y / hillTextureWidth));
                        // The path's lower edge sits one path-texture height below the curve
                        // point, so the band follows the surface.
                        _pathVertices[_nHillVertices] = new CCPoint(
                            pt0.X,
                            pt0.Y - pathTextureHeight);
                        // Path texture v runs from 0.95 at the lower edge to 0.01 at the surface,
                        // covering nearly all of the texture's height.
                        _pathTexCoords[_nHillVertices] = new CCPoint(
                            pt0.X / pathTextureWidth,
                            0.95f);
                        _nHillVertices++;

                        _hillVertices[_nHillVertices] = new CCPoint(pt1.X, offsetBot + 0);
                        _hillTexCoords[_nHillVertices] = new CCPoint(
                            (pt1.X / hillTextureWidth),
                            (pt1.Y / hillTextureWidth));
                        _pathVertices[_nHillVertices] = new CCPoint(
                            pt1.X,
                            pt1.Y - pathTextureHeight);
                        _pathTexCoords[_nHillVertices] = new CCPoint(
                            pt1.X / pathTextureWidth,
                            0.95f);
                        _nHillVertices++;

                        // Top vertices of both strips sit on the curve itself, with v fixed at
                        // 0.01.
                        _hillVertices[_nHillVertices] = new CCPoint(
                            pt0.X,
                            (pt0.Y));
                        _hillTexCoords[_nHillVertices] = new CCPoint(
                            (pt0.X / hillTextureWidth),
                            0.01f);
                        _pathVertices[_nHillVertices] = new CCPoint(pt0.X,
                            pt0.Y);
                        _pathTexCoords[_nHillVertices] = new CCPoint(
                            pt0.X / pathTextureWidth,
                            0.01f);
                        _nHillVertices++;

                        _hillVertices[_nHillVertices] = new CCPoint(pt1.X, (pt1.Y));
                        _hillTexCoords[_nHillVertices] = new CCPoint(
                            (pt1.X / hillTextureWidth),
                            0.01f);
                        _pathVertices[_nHillVertices] = new CCPoint(pt1.X,
                            pt1.Y);
                        _pathTexCoords[_nHillVertices] = new CCPoint(
                            pt1.X / pathTextureWidth,
                            0.01f);
                        _nHillVertices++;

                        // A piece's end becomes the next piece's start, so neighbouring quads
                        // share their edge exactly.
                        pt0 = pt1;
                    }

                    // The curve ends on p1, which the next gap adds to the border again as its own
                    // start point.
                    p0 = p1;
                }

                #endregion

                // Saved before bridges and pickups are handled; CheckFinishLineVisible below
                // receives these values, which equal the range just built.
                prevFromKeyPointI = _fromKeyPointI;
                prevToKeyPointI = _toKeyPointI;

                #region Bridges

                if (bridges != null && bridges.Count > 0)
                {
                    foreach (var bridgePoint in bridges)
                    {
                        // A bridge counts as in view when its span from P1.X to P2.X overlaps the
                        // x range of the window's first and last key points.
                        if (bridgePoint.P1.X <= _hillKeyPoints[_toKeyPointI].X &&
                            bridgePoint.P2.X >= _hillKeyPoints[_fromKeyPointI].X)
                        {
                            // Sprites are made only on the change into view; a bridge already
                            // shown keeps its sprites and bodies.
                            if (!bridgePoint.IsVisible)
                            {
                                bridgePoint.IsVisible = true;

                                #region Add sprites to visualize bridge

                                var totalX = bridgePoint.P2.X - bridgePoint.P1.X;
                                var x = bridgePoint.P1.X;
                                var y = bridgePoint.P1.Y;
                                var itemWidth = 0f;

                                var count = 0;

                                // Low quality uses four planks per bridge, each 3% wider than a
                                // quarter of the span: a 200 px bridge gets 50 + 1.5 = 51.5 px
                                // planks.
                                if (!CDContext.Settings.IsHighQuality)
                                {
                                    count = 4;
                                    bridgeItemWidth = totalX / count;
                                    bridgeItemWidth += bridgeItemWidth / 100 * 3; //for small gaps between blocks
                                    itemWidth = bridgeItemWidth;
                                }
                                else
                                {
                                    // High quality uses fixed 44 px planks and one more than fit,
                                    // so a 200 px bridge gets 4 + 1 = 5 planks and can reach past
                                    // P2.
                                    bridgeItemWidth = bridgeItemWidthBase;
                                    itemWidth = bridgeItemWidth;
                                    count = (int)(totalX / itemWidth) + 1;
                                }

                                // Kept per bridge: ResetBox2DBody sizes each bridge's bodies from
                                // its own planks.
                                bridgePoint.ItemWidth = bridgeItemWidth;
                                // Vertices holds each plank's physics centre in pixels, the first
                                // at P1 and the rest one plank width apart at height P1.Y.
                                bridgePoint.Vertices = new CCPoint[count];
                                bridgePoint.Sprites = new CCSprite[count];
                                for (int i = 0; i < count; ++i)
                                {
                                    bridgePoint.Vertices[i] = new CCPoint(x, y);
                                    // x is advanced before the sprite is placed, so each sprite
                                    // starts one plank width right of its vertex until Update
                                    // moves it onto its body.
                                    x += itemWidth;

                                    var sprite = new CCSprite(UIHelper.CI("game/bridge01"));
                                    // Sprite width is the plank width plus 8 px, from the offset
                                    // applied on both sides.
                                    sprite.ScaleX = (bridgeItemWidth + bridgeItemOffsetX * 2) / sprite.ContentSize.Width;
                                    sprite.ScaleY = bridgeItemHeight / sprite.ContentSize.Height;
                                    sprite.Position = new CCPoint(x, y);
                                    sprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
                                    AddChild(sprite);

                                    bridgePoint.Sprites[i] = sprite;
                                }

                                // This bridge gets its bodies only later in ResetBox2DBody, so
                                // this call moves sprites of bridges that already have bodies; the
                                // new sprites follow theirs from the next Update.
                                Update(0);

                                #endregion
                            }
                        }
                        else
                        {
                            // Out of view, sprites and bodies are removed and the flag cleared, so
                            // the bridge is rebuilt from its straight initial layout if it comes
                            // back.
                            CleanupBridge(bridgePoint);
                            bridgePoint.IsVisible = false;
                        }
                    }
                }

                #endregion

                #region Special Points

                if (specialPoints != null && specialPoints.Count > 0)
                {
                    foreach (var specialPoint in specialPoints)
                    {
                        // A pickup is shown only while unused and inside the window's x range;
                        // used pickups fall into the else branch and are cleaned again on each
                        // rebuild, which CleanupSpecialPoint's null checks allow.
                        if (specialPoint.Point.X >= _hillKeyPoints[_fromKeyPointI].X &&
                            specialPoint.Point.X <= _hillKeyPoints[_toKeyPointI].X &&
                            !specialPoint.IsUsed)
                        {
                            if (!specialPoint.IsVisible)
                            {
                                specialPoint.IsVisible = true;

                                #region Add sprite to visualize special point

                                // The node holds the pickup at its pixel position, with the icon
                                // and score label centred on it.
                                var node = new CCNode();
                                node.Position = specialPoint.Point;

                                string imageFile = null;
                                float pointsAmount = 0;

                                // Codes "s" (speed) and "p1" to "p3" (points) are matched exactly;
                                // any other code gives an empty node that still gets a sensor
                                // body. These amounts are only displayed, and the score comes from
                                // ApplySpecialItemEffect.
                                if (specialPoint.SpecialType == "s")
                                {
                                    imageFile = "game_item_speed";
                                }
                                else if (specialPoint.SpecialType == "p1")
                                {
                                    imageFile = "game_item_point_green";
                                    pointsAmount = 150;
                                }
                                else if (specialPoint.SpecialType == "p2")
                                {
                                    imageFile = "game_item_point_blue";
                                    pointsAmount = 350;
                                }
                                else if (specialPoint.SpecialType == "p3")
                                {
                                    imageFile = "game_item_point_pink";
                                    pointsAmount = 750;
                                }

                                if (imageFile != null)
                                {
                                    var itemImage = new CCSprite(UIHelper.CI("game/" + imageFile));
                                    // Scaled so the icon is 50 px wide, the same diameter as the
                                    // pickup's sensor circle.
                                    itemImage.Scale = specialItemSize / itemImage.ContentSize.Width;
                                    itemImage.AnchorPoint = new CCPoint(0.5f, 0.5f);
                                    node.AddChild(itemImage);
                                }

                                if (pointsAmount != 0)
                                {
                                    var fontSize = 25f;
                                    var pointsLabel = new CCLabelBMFontFit(
                                        pointsAmount.ToString(),
                                        "fonts/std-main-font-export.fnt",
                                        fontSize,
                                        fontSize);
                                    pointsLabel.Color = CCColor3B.Black;
                                    pointsLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
                                    node.AddChild(pointsLabel);
                                }

                                AddChild(node);
                                // Stored so CleanupSpecialPoint can remove the node when the
                                // pickup is collected or leaves view.
                                specialPoint.Node = node;

                                #endregion
                            }
                        }
                        else
                        {
                            CleanupSpecialPoint(specialPoint);
                            specialPoint.IsVisible = false;
                        }
                    }
                }

                #endregion

                #region Finishing Line

                // Checked only on rebuilds, which happen whenever the window moves toward the
                // finish.
                CheckFinishLineVisible(prevFromKeyPointI, prevToKeyPointI);

                #endregion

                // Runs last so it sees the IsVisible flags and plank Vertices set above.
                ResetBox2DBody();
            }
        }

        /// <summary>
        /// Logs each null texture or buffer under one event id, and the array cases add the quality
        /// setting and a memory report. Anything thrown while reporting is caught and logged so the
        /// rebuild continues.
        /// </summary>
        void ReportNullProperties()
        {
            try
            {
                if (Texture == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "Texture2D NULL.");
                }
                if (PathTexture == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "PathTexture2D NULL");
                }
                if (_hillKeyPoints == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "_hillKeyPoints NULL." +
                        "HQ:" + CDContext.Settings.IsHighQuality + " " +
                        PhoneHelper.GetMemoryReportForEvent());
                }
                if (_hillVertices == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "_hillVertices NULL." +
                        "HQ:" + CDContext.Settings.IsHighQuality + " " +
                        PhoneHelper.GetMemoryReportForEvent());
                }
                if (_hillTexCoords == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "_hillTexCoords NULL." +
                        "HQ:" + CDContext.Settings.IsHighQuality + " " +
                        PhoneHelper.GetMemoryReportForEvent());
                }
                if (_pathVertices == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "_pathVertices NULL." +
                        "HQ:" + CDContext.Settings.IsHighQuality + " " +
                        PhoneHelper.GetMemoryReportForEvent());
                }
                if (_pathTexCoords == null)
                {
                    LogHelper.LogEvent("TERRAIN140", "_pathTexCoords NULL." +
                        "HQ:" + CDContext.Settings.IsHighQuality + " " +
                        PhoneHelper.GetMemoryReportForEvent());
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Replaces the ground chain with one built from the current border line and adds bodies
        /// for visible bridges and pickups that have none yet; bodies that already exist are left
        /// alone. Pixels are divided by 32 throughout.
        /// </summary>
        void ResetBox2DBody()
        {
            // The previous chain is removed first; with an empty border no new chain is made.
            if (_body != null)
                _world.RemoveBody(_body);

            if (_nBorderVertices > 0)
            {
                // body for border
                Vertices bv = new Vertices();
                for (int i = 0; i < _nBorderVertices; ++i)
                {
                    // Skips a point whose X exactly equals the previous one, such as a gap's start
                    // repeating the last gap's end. Y is lowered by 2 px, so (640, 100) becomes
                    // (20, 3.0625).
                    if (i == 0 || _borderVertices[i].X != _borderVertices[i - 1].X)
                        bv.Add(new Microsoft.Xna.Framework.Vector2(_borderVertices[i].X / 32, (_borderVertices[i].Y - box2dOffsetY) / 32));
                }

                //Reseting the chain shape to new vertices
                _body = BodyFactory.CreateChainShape(_world, bv);
                // Static ground in Cat1 that collides with every category, with the terrain
                // friction and no bounce.
                _body.BodyType = BodyType.Static;
                _body.Friction = _friction;
                _body.Restitution = 0;
                _body.CollisionCategories = Category.Cat1;
                _body.CollidesWith = Category.All;
            }

            #region Bridge

            if (bridges != null && bridges.Count > 0)
            {
                // Half of the 20 px plank height in physics units, 0.3125, used as the box
                // half-height and as the drop of the end pins.
                var itemHeight = bridgeItemHeight / 2 / 32;
                // Extra half-width added to each box, so neighbouring planks overlap by 0.25 units
                // and leave no gap.
                var bridgeItemOverlap = 0.125f;

                foreach (var bridgePoint in bridges)
                {
                    if (bridgePoint.IsVisible && bridgePoint.Bodies == null)
                    {
                        // Half of this bridge's plank width in physics units; a 44 px plank gives
                        // 0.6875 and a box half-width of 0.8125. One shape with density 1 is
                        // shared by all planks of the bridge.
                        var itemWidth = bridgePoint.ItemWidth / 2 / 32;
                        var size = itemWidth + bridgeItemOverlap;
                        PolygonShape polyShapeC = new PolygonShape(PolygonTools.CreateRectangle(
                            size,
                            itemHeight), 1);

                        // Offset of half a plank to the left, passed as the joint point that links
                        // each plank to the one before it; planks sit two half-widths apart.
                        var poRow = new Vector2(-itemWidth, 0);

                        // Sized from Vertices so Update can pair each body with the sprite of the
                        // same index.
                        bridgePoint.Bodies = new Body[bridgePoint.Vertices.Length];
                    
                        Body lastBody = null;

                        for (int i = 0; i < bridgePoint.Vertices.Length; ++i)
                        {
                            //bodyA
                            Body bodyA = new Body(_world, new Vector2(0, 0), 0, BodyType.Static);
                            // Each plank moves freely; only the joints and the two end pins hold
                            // the bridge in place.
                            bodyA.BodyType = BodyType.Dynamic;
                            bodyA.Position = new Vector2(
                                bridgePoint.Vertices[i].X / 32, 
                                bridgePoint.Vertices[i].Y / 32);

                            bodyA.CreateFixture(polyShapeC);

                            //RevoluteJoint A
                            if (i > 0)
                            {
                                // The first plank has no left neighbour and is tied to the left
                                // pin below instead.
                                JointFactory.CreateRevoluteJoint(_world, lastBody, bodyA, poRow);
                            }

                            // Mass is set after the fixture exists; the linear damping slows the
                            // bridge's sway.
                            bodyA.Mass = 1.5f;
                            bodyA.LinearDamping = 0.8f;
                            bodyA.Friction = _friction;
                            bodyA.Restitution = 0;
                            bodyA.CollisionCategories = Category.Cat1;
                            // Planks collide only with Cat3 and Cat4, so they do not touch the
                            // ground chain or the walls.
                            bodyA.CollidesWith = Category.Cat3 | Category.Cat4;

                            lastBody = bodyA;

                            bridgePoint.Bodies[i] = bodyA;
                        }

                        // End pins are circles of radius 1 px (1/32 unit), each one plank
                        // half-height below a bridge end.
                        var rad = 1f / 32;

                        // create circle1
                        var circle1 = BodyFactory.CreateCircle(_world, rad, 1, 
                            new Vector2(
                                bridgePoint.Vertices[0].X / 32,
                                bridgePoint.Vertices[0].Y / 32 - itemHeight));

                        // Pins the left edge of the first plank to the centre of circle1, using
                        // local anchors on each body.
                        JointFactory.CreateRevoluteJoint(
                            _world, 
                            circle1, 
                            bridgePoint.Bodies[0], 
                            new Vector2(0, 0),
                            new Vector2(-itemWidth, 0),
                            false);

                        // create circle2
                        var circle2 = BodyFactory.CreateCircle(_world, rad, 1,
                            new Vector2(bridgePoint.P2.X / 32, bridgePoint.P2.Y / 32 - itemHeight));

                        // Pins the right edge of the last plank to the centre of circle2, which
                        // sits below P2 rather than below the last plank.
                        JointFactory.CreateRevoluteJoint(
                            _world,
                            lastBody,
                            circle2,
                            new Vector2(itemWidth, 0),
                            new Vector2(0, 0),
                            false);

                        // Kept so CleanupBridge can remove the pins along with the planks.
                        bridgePoint.Edge1 = circle1;
                        bridgePoint.Edge2 = circle2;
                    }
                }
            }

            #endregion

            #region Special Points

            if (specialPoints != null && specialPoints.Count > 0)
            {
                // An index loop is used because each sensor stores this index as UserData for the
                // collision handler.
                for (int i = 0; i < specialPoints.Count; ++i)
                {
                    var specialPoint = specialPoints[i];

                    if (specialPoint.IsVisible && !specialPoint.IsUsed && specialPoint.Body == null)
                    {
                        // Sensor circle of radius 25 px (0.78125 units) in Cat5; as a sensor it
                        // reports contacts from Cat3 and Cat4 without pushing them.
                        var body = BodyFactory.CreateCircle(_world, specialItemSize / 32 * 0.5f, 1,
                            new Vector2(
                                specialPoint.Point.X / 32,
                                specialPoint.Point.Y / 32),
                            BodyType.Static);
                        body.IsSensor = true;
                        body.UserData = i;
                        body.CollisionCategories = Category.Cat5;
                        body.CollidesWith = Category.Cat3 | Category.Cat4;

                        // Each new body gets the handler once; a pickup gets a new body only after
                        // CleanupSpecialPoint cleared the old one.
                        body.OnCollision += specialItem_OnCollision;

                        specialPoint.Body = body;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// The pickup is found by its Cat5 fixture. IsUsed is set before cleanup so a second
        /// contact in the same step is ignored. Any exception is logged, and true lets the
        /// contact proceed.
        /// </summary>
        bool specialItem_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            try
            {
                //find specialItem
                Fixture sensor = null;

                // The sensor can be either fixture of the contact, so both are checked for Cat5.
                if (fixtureA.CollisionCategories == Category.Cat5)
                {
                    sensor = fixtureA;
                }
                else if (fixtureB.CollisionCategories == Category.Cat5)
                {
                    sensor = fixtureB;
                }

                if (sensor != null)
                {
                    // UserData holds the pickup's index in specialPoints, set when its sensor was
                    // made.
                    var i = (int)sensor.Body.UserData;

                    if (!specialPoints[i].IsUsed)
                    {
                        ApplySpecialItemEffect(specialPoints[i]);
                        specialPoints[i].IsUsed = true;

                        CleanupSpecialPoint(specialPoints[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            return true;
        }

        /// <summary>
        /// Adds 150, 350 or 750 to the current score for "p1", "p2" and "p3" and plays the pickup
        /// sound, or boosts the vehicle and plays the speed sound for "s"; other codes do nothing.
        /// </summary>
        void ApplySpecialItemEffect(SpecialPoints specialPoint)
        {
            var pointsScore = 0;

            if (specialPoint.SpecialType == "p1")
            {
                pointsScore = 150;
            }
            else if (specialPoint.SpecialType == "p2")
            {
                pointsScore = 350;
            }
            else if (specialPoint.SpecialType == "p3")
            {
                pointsScore = 750;
            }
            else if (specialPoint.SpecialType == "s")
            {
                parent.BoostVehicle();
                UIHelper.PlayEffect("sounds/sfx/sfx_speed_item");
            }
            
            if (pointsScore > 0)
            {
                CDGameContext.Score.CurrentScore += pointsScore;

                UIHelper.PlayEffect("sounds/sfx/sfx_special_item");
            }
        }

        /// <summary>
        /// Removes the pickup's node and sensor body when present and nulls them, so repeated calls
        /// are harmless; IsVisible and IsUsed are left to the caller.
        /// </summary>
        void CleanupSpecialPoint(SpecialPoints specialPoint)
        {
            if (specialPoint.Node != null)
            {
                specialPoint.Node.StopAllActions();
                RemoveChild(specialPoint.Node);
                specialPoint.Node = null;
            }

            if (specialPoint.Body != null)
            {
                _world.RemoveBody(specialPoint.Body);
                specialPoint.Body = null;
            }
        }

        /// <summary>
        /// Removes a bridge's sprites, plank bodies and both pins and nulls them, so the next time
        /// it enters view ResetHillVertices and ResetBox2DBody build it again from scratch. Pins
        /// are removed only together with planks, which is when they exist.
        /// </summary>
        void CleanupBridge(BridgePoints bridge)
        {
            if (bridge.Sprites != null)
            {
                foreach (var sprite in bridge.Sprites)
                {
                    RemoveChild(sprite);
                }
                bridge.Sprites = null;
            }
            if (bridge.Bodies != null)
            {
                foreach (var body in bridge.Bodies)
                {
                    _world.RemoveBody(body);
                }

                _world.RemoveBody(bridge.Edge1);
                _world.RemoveBody(bridge.Edge2);
                bridge.Bodies = null;
                bridge.Edge1 = null;
                bridge.Edge2 = null;
            }
        }

        /// <summary>
        /// Copies each plank body's pose onto its sprite: physics position times 32 gives pixels,
        /// and the angle goes from radians to degrees and is negated because Cocos2D rotation turns
        /// clockwise. A bridge is skipped unless it has sprites and bodies in equal numbers.
        /// </summary>
        public override void Update(float dt)
        {
            #region Bridge

            if (bridges != null && bridges.Count > 0)
            {
                foreach (var bridgePoint in bridges)
                {
                    if (bridgePoint.IsVisible && bridgePoint.Sprites != null && bridgePoint.Bodies != null)
                    {
                        if (bridgePoint.Sprites.Length == bridgePoint.Bodies.Length)
                        {
                            for (int i = 0; i < bridgePoint.Sprites.Length; ++i)
                            {
                                if (bridgePoint.Sprites[i] != null)
                                {
                                    bridgePoint.Sprites[i].Position = new CCPoint(bridgePoint.Bodies[i].Position) * 32f;
                                    bridgePoint.Sprites[i].Rotation = -MathF.ConvertToDegrees(bridgePoint.Bodies[i].Rotation);
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Adds the semi-transparent finish flag once the finish x lies strictly between the key
        /// point after the window start and the window's last key point.
        /// </summary>
        void CheckFinishLineVisible(int fromKeyPointI, int toKeyPointI)
        {
            if (finishLinePosition.X > 0 && finishLineSprite == null)
            {
                var p1 = _hillKeyPoints[fromKeyPointI + 1];
                var p2 = _hillKeyPoints[toKeyPointI];

                if (finishLinePosition.X > p1.X && finishLinePosition.X < p2.X)
                {
                    var screenSize = CCDirector.SharedDirector.WinSize;

                    finishLineSprite = new CCSprite(UIHelper.CI(@"controls/finish_flag"));
                    finishLineSprite.ScaleX = 32f / finishLineSprite.ContentSize.Width;
                    // 32 px wide and 1.2 screen heights tall, centred vertically on the finish
                    // point, so it reaches past the top and bottom of the screen.
                    finishLineSprite.ScaleY = screenSize.Height * 1.2f / finishLineSprite.ContentSize.Height;
                    finishLineSprite.AnchorPoint = new CCPoint(0, 0.5f);
                    finishLineSprite.Position = new CCPoint(finishLinePosition.X, finishLinePosition.Y);
                    // Opacity runs from 0 to 255, so 120 is a little under half.
                    finishLineSprite.Opacity = 120;
                    AddChild(finishLineSprite);
                }
            }
        }

        #region Negative code

        /// <summary>
        /// Fills _hillKeyPoints with 200 points 50 px apart from x = -100 and sets friction 5; it
        /// allocates none of the buffers or walls that SetKeyPoints creates.
        /// </summary>
        void GenerateHills()
        {
            var screenSize = CCDirector.SharedDirector.WinSize;

            float x = -100;
            float y = screenSize.Height * 0.9f;

            _hillKeyPoints = new CCPoint[200];
            for (var i = 0; i < _hillKeyPoints.Length; ++i)
            {
                _hillKeyPoints[i] = new CCPoint(x, y);
                x += specialItemSize;

                // don't add a keypoint on first iteration, otherwise 
                // the hills will look weird.
                if (i > 0 && i % kHillSegmentWidth == 0)
                {
                    // y changes after the point is stored, so the point after every 20th index is
                    // raised by 30 px: i = 20 lifts point 21, and i = 21 resets the height for
                    // point 22.
                    y += 30f;
                }
                else
                {
                    y = screenSize.Height * 0.9f;
                }
            }

            _friction = 5;
        }

        /// <summary>
        /// Builds the start wall, the end wall and the end sensor as 1 by 150 unit boxes and
        /// records the finish line position; does nothing without key points.
        /// </summary>
        void GenerateLimitsWalls()
        {
            if (_hillKeyPoints != null && _hillKeyPoints.Length > 0)
            {
                var screenSize = CCDirector.SharedDirector.WinSize;

                // The start wall is centred on the first key point, converted to physics units.
                var posX = _hillKeyPoints[0].X / 32;
                var posY = _hillKeyPoints[0].Y / 32;
                var thickness = finishWallWidth;
                var wheight = 150f;
                _startWall = BodyFactory.CreateRectangle(_world, 
                    thickness,
                    wheight,
                    1f, 
                    new Microsoft.Xna.Framework.Vector2(posX, posY));
                // Walls are Cat2 and collide with every category, so vehicles cannot pass them.
                _startWall.CollisionCategories = Category.Cat2;
                _startWall.CollidesWith = Category.All;

                posX = _hillKeyPoints[_hillKeyPoints.Length - 1].X; //in px
                // The end wall sits one screen width at the smallest camera scale before the last
                // key point: last x 20000 px, screen 800 px and scale 0.5 give 20000 - 1600 =
                // 18400 px, or 575 units.
                posX -= screenSize.Width / CDGameContext.CameraMinScale;

                posX = posX / 32;
                posY = _hillKeyPoints[_hillKeyPoints.Length - 1].Y / 32;

                _endWall = BodyFactory.CreateRectangle(_world,
                    thickness,
                    wheight,
                    1f,
                    new Microsoft.Xna.Framework.Vector2(posX, posY));
                _endWall.CollisionCategories = Category.Cat2;
                _endWall.CollidesWith = Category.All;

                // The sensor is 10 units (320 px) before the end wall, 565 units in the example.
                posX -= 10;
                _endSensor = BodyFactory.CreateRectangle(_world,
                    thickness,
                    wheight,
                    1f,
                    new Microsoft.Xna.Framework.Vector2(posX, posY));
                _endSensor.IsSensor = true;
                _endSensor.CollisionCategories = Category.Cat2;
                // The sensor reports only Cat3 and Cat4 contacts, which its handler treats as
                // reaching the end.
                _endSensor.CollidesWith = Category.Cat3 | Category.Cat4;
                _endSensor.OnCollision += new OnCollisionEventHandler(_endSensor_OnCollision);

                // Finish x is the sensor's left face in pixels, (565 - 0.5) * 32 = 18064 in the
                // example; y is the last key point's height.
                finishLinePosition = new CCPoint(
                    (posX - (thickness / 2)) * 32,
                    posY * 32);
            }
        }

        /// <summary>
        /// Any contact with a Cat3 or Cat4 fixture sets IsEndReached the first time; later contacts
        /// change nothing. Returns true so Farseer keeps the contact.
        /// </summary>
        public bool _endSensor_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (!IsEndReached)
            {
                // end game
                if (fixtureA.CollisionCategories == Category.Cat3 ||
                    fixtureB.CollisionCategories == Category.Cat3 ||
                    fixtureA.CollisionCategories == Category.Cat4 ||
                    fixtureB.CollisionCategories == Category.Cat4)
                {
                    IsEndReached = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Per-bridge data: the caller supplies P1 and P2 in pixels, and Terrain fills the rest
        /// while the bridge is in view and nulls it on cleanup.
        /// </summary>
        public class BridgePoints
        {
            public CCPoint P1;
            public CCPoint P2;

            public bool IsVisible;

            /// <summary>
            /// Plank centres in pixels, one per plank; Bodies and Sprites use the same indexing.
            /// </summary>
            public CCPoint[] Vertices;
            public float ItemWidth;
            public Body[] Bodies;
            /// <summary>
            /// Pins holding the left and right ends of the bridge.
            /// </summary>
            public Body Edge1;
            public Body Edge2;
            public CCSprite[] Sprites;
        }

        /// <summary>
        /// Per-pickup data: the caller supplies SpecialType and Point in pixels; once IsUsed is
        /// true the pickup is not shown again unless the caller clears it.
        /// </summary>
        public class SpecialPoints
        {
            public string SpecialType;
            public CCPoint Point;

            public bool IsUsed;
            public bool IsVisible;

            public CCNode Node;
            public Body Body;
        }

        #endregion
    }
}
