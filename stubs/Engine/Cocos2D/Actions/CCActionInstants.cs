// Stand-in for Cocos2D's instant actions: CCShow and the callbacks CCCallFunc, CCCallFuncO (invoked once when reached).
using System;

namespace Cocos2D
{
	public class CCShow : CCActionInstant
	{
		public override void Update(float t) { if (Target != null) Target.Visible = true; }
	}

	public class CCCallFunc : CCActionInstant
	{
		readonly Action selector;

		protected CCCallFunc() { }
		public CCCallFunc(Action selector) { this.selector = selector; }

		public override void Update(float t) { Execute(); }
		public virtual void Execute() { if (selector != null) selector(); }
	}

	public class CCCallFuncO : CCCallFunc
	{
		readonly Action<object> selector;
		readonly object arg;
		public CCCallFuncO(Action<object> selector, object arg) { this.selector = selector; this.arg = arg; }
		public override void Execute() { selector(arg); }
	}
}
