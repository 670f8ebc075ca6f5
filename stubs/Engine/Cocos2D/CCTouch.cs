// Stand-in for Cocos2D's CCTouch: one finger, with its location in view (UI, y down) and in Cocos2D coordinates.
namespace Cocos2D
{
	public class CCTouch
	{
		CCPoint point, prevPoint, startPoint;

		public CCTouch(int id, float x, float y)
		{
			Id = id;
			point = prevPoint = startPoint = new CCPoint(x, y);
		}

		public int Id { get; private set; }
		public CCPoint LocationInView { get { return point; } }
		public CCPoint PreviousLocationInView { get { return prevPoint; } }
		public CCPoint StartLocationInView { get { return startPoint; } }
		public CCPoint Location { get { return CCDirector.SharedDirector.ConvertToGl(point); } }
		public CCPoint PreviousLocation { get { return CCDirector.SharedDirector.ConvertToGl(prevPoint); } }
		public CCPoint StartLocation { get { return CCDirector.SharedDirector.ConvertToGl(startPoint); } }
		public CCPoint Delta { get { return Location - PreviousLocation; } }

		internal void SetTouchInfo(float x, float y)
		{
			prevPoint = point;
			point = new CCPoint(x, y);
		}
	}
}
