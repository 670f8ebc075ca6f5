// Stand-in for Cocos2D's value types (cocos2d-xna): CCPoint, CCSize, CCRect, CCColor3B, CCColor4F and the affine transform used by nodes.
using System;
using Microsoft.Xna.Framework;

namespace Cocos2D
{
	public struct CCPoint
	{
		public static readonly CCPoint Zero = new CCPoint(0, 0);
		public float X;
		public float Y;

		public CCPoint(float x, float y) { X = x; Y = y; }
		public CCPoint(Vector2 v) { X = v.X; Y = v.Y; }

		public CCPoint Sub(ref CCPoint v) { return new CCPoint(X - v.X, Y - v.Y); }

		public static CCPoint operator +(CCPoint a, CCPoint b) { return new CCPoint(a.X + b.X, a.Y + b.Y); }
		public static CCPoint operator -(CCPoint a, CCPoint b) { return new CCPoint(a.X - b.X, a.Y - b.Y); }
		public static CCPoint operator -(CCPoint a) { return new CCPoint(-a.X, -a.Y); }
		public static CCPoint operator *(CCPoint a, float s) { return new CCPoint(a.X * s, a.Y * s); }
		public static CCPoint operator /(CCPoint a, float s) { return new CCPoint(a.X / s, a.Y / s); }
		public static bool operator ==(CCPoint a, CCPoint b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(CCPoint a, CCPoint b) { return !(a == b); }
		public static implicit operator Vector2(CCPoint p) { return new Vector2(p.X, p.Y); }
		public static implicit operator CCPoint(Vector2 v) { return new CCPoint(v.X, v.Y); }

		public override bool Equals(object obj) { return obj is CCPoint && this == (CCPoint)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }
		public override string ToString() { return "CCPoint : (x=" + X + ", y=" + Y + ")"; }
	}

	public struct CCSize
	{
		public static readonly CCSize Zero = new CCSize(0, 0);
		public float Width;
		public float Height;

		public CCSize(float width, float height) { Width = width; Height = height; }

		public CCPoint Center { get { return new CCPoint(Width / 2, Height / 2); } }

		public static bool operator ==(CCSize a, CCSize b) { return a.Width == b.Width && a.Height == b.Height; }
		public static bool operator !=(CCSize a, CCSize b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is CCSize && this == (CCSize)obj; }
		public override int GetHashCode() { return Width.GetHashCode() ^ (Height.GetHashCode() * 397); }
		public override string ToString() { return "CCSize : (width=" + Width + ", height=" + Height + ")"; }
	}

	public struct CCRect
	{
		public static readonly CCRect Zero = new CCRect(0, 0, 0, 0);
		public CCPoint Origin;
		public CCSize Size;

		public CCRect(float x, float y, float width, float height) { Origin = new CCPoint(x, y); Size = new CCSize(width, height); }

		public float MinX { get { return Origin.X; } }
		public float MinY { get { return Origin.Y; } }
		public float MaxX { get { return Origin.X + Size.Width; } }
		public float MaxY { get { return Origin.Y + Size.Height; } }

		public bool ContainsPoint(CCPoint p) { return p.X >= MinX && p.X <= MaxX && p.Y >= MinY && p.Y <= MaxY; }

		public override string ToString() { return "CCRect : (x=" + Origin.X + ", y=" + Origin.Y + ", width=" + Size.Width + ", height=" + Size.Height + ")"; }
	}

	public struct CCColor3B
	{
		public static readonly CCColor3B White = new CCColor3B(255, 255, 255);
		public static readonly CCColor3B Red = new CCColor3B(255, 0, 0);
		public static readonly CCColor3B Black = new CCColor3B(0, 0, 0);
		public static readonly CCColor3B Yellow = new CCColor3B(255, 255, 0);
		public static readonly CCColor3B Gray = new CCColor3B(166, 166, 166);

		public byte R;
		public byte G;
		public byte B;

		public CCColor3B(byte r, byte g, byte b) { R = r; G = g; B = b; }

		public override string ToString() { return "CCColor3B : (r=" + R + ", g=" + G + ", b=" + B + ")"; }
	}

	public struct CCColor4F
	{
		public float R, G, B, A;
		public CCColor4F(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
	}

	/// <summary>2D affine transform: x' = A*x + C*y + TX, y' = B*x + D*y + TY.</summary>
	internal struct CCAffineTransform
	{
		public static readonly CCAffineTransform Identity = new CCAffineTransform(1, 0, 0, 1, 0, 0);
		public float A, B, C, D, TX, TY;

		public CCAffineTransform(float a, float b, float c, float d, float tx, float ty) { A = a; B = b; C = c; D = d; TX = tx; TY = ty; }

		public CCPoint Apply(CCPoint p) { return new CCPoint(A * p.X + C * p.Y + TX, B * p.X + D * p.Y + TY); }

		/// <summary>First this, then other.</summary>
		public CCAffineTransform Concat(CCAffineTransform o)
		{
			return new CCAffineTransform(A * o.A + B * o.C, A * o.B + B * o.D, C * o.A + D * o.C, C * o.B + D * o.D,
				TX * o.A + TY * o.C + o.TX, TX * o.B + TY * o.D + o.TY);
		}

		public CCAffineTransform Invert()
		{
			float det = 1 / (A * D - B * C);
			return new CCAffineTransform(det * D, -det * B, -det * C, det * A, det * (C * TY - D * TX), det * (B * TX - A * TY));
		}

		/// <summary>The axis-aligned box around a transformed rectangle.</summary>
		public CCRect Apply(CCRect r)
		{
			var p1 = Apply(new CCPoint(r.MinX, r.MinY)); var p2 = Apply(new CCPoint(r.MaxX, r.MinY));
			var p3 = Apply(new CCPoint(r.MinX, r.MaxY)); var p4 = Apply(new CCPoint(r.MaxX, r.MaxY));
			float minX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X)), maxX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
			float minY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y)), maxY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));
			return new CCRect(minX, minY, maxX - minX, maxY - minY);
		}
	}
}
