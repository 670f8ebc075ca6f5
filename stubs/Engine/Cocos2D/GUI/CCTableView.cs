// Stand-in for Cocos2D's CCTableView (GUI extensions): asks its data source for the cell count, sizes and the cells in view, recycles cells that scroll out (DequeueCell), and reports a tap without drag on a cell to its delegate.
using System;
using System.Collections.Generic;

namespace Cocos2D
{
	public enum CCTableViewVerticalFillOrder
	{
		FillTopDown = 0,
		FillBottomUp = 1,
		TopDown = FillTopDown,
		kCCTableViewFillTopDown = FillTopDown,
		CCTableViewFillTopDown = FillTopDown,
	}

	public interface ICCTableViewDataSource
	{
		CCSize TableCellSizeForIndex(CCTableView table, int idx);
		CCTableViewCell TableCellAtIndex(CCTableView table, int idx);
		int NumberOfCellsInTableView(CCTableView table);
	}

	public interface ICCTableViewDelegate : ICCScrollViewDelegate
	{
		void TableCellTouched(CCTableView table, CCTableViewCell cell);
		void TableCellHighlight(CCTableView table, CCTableViewCell cell);
		void TableCellUnhighlight(CCTableView table, CCTableViewCell cell);
		void TableCellWillRecycle(CCTableView table, CCTableViewCell cell);
	}

	public class CCTableViewCell : CCNode
	{
		public int Idx { get; internal set; } = -1;
	}

	public class CCTableView : CCScrollView
	{
		readonly Dictionary<int, CCTableViewCell> used = new Dictionary<int, CCTableViewCell>();
		readonly Queue<CCTableViewCell> freed = new Queue<CCTableViewCell>();
		float[] tops = new float[0];
		CCTableViewCell touchedCell;

		public CCTableView(ICCTableViewDataSource dataSource, CCSize viewSize) : base(viewSize)
		{
			DataSource = dataSource;
			VerticalFillOrder = CCTableViewVerticalFillOrder.FillBottomUp;
		}

		public ICCTableViewDataSource DataSource { get; set; }
		public new ICCTableViewDelegate Delegate { get { return base.Delegate as ICCTableViewDelegate; } set { base.Delegate = value; } }
		public CCTableViewVerticalFillOrder VerticalFillOrder { get; set; }

		public void ReloadData()
		{
			lock (Microsoft.Xna.Framework.Game.FrameLock) ReloadDataLocked();
		}

		void ReloadDataLocked()
		{
			foreach (var cell in new List<CCTableViewCell>(used.Values)) Recycle(cell);
			int n = DataSource.NumberOfCellsInTableView(this);
			tops = new float[n + 1];
			for (int i = 0; i < n; i++) tops[i + 1] = tops[i] + DataSource.TableCellSizeForIndex(this, i).Height;
			Container.ContentSize = new CCSize(ViewSize.Width, tops[n]);
			ContentOffset = new CCPoint(0, ViewSize.Height - tops[n]);     // as in Cocos2D, a reload shows the list from its top
		}

		public CCTableViewCell DequeueCell() { return freed.Count > 0 ? freed.Dequeue() : null; }

		public CCTableViewCell CellAtIndex(int idx)
		{
			CCTableViewCell cell;
			return used.TryGetValue(idx, out cell) ? cell : null;
		}

		public void UpdateCellAtIndex(int idx)
		{
			if (idx < 0 || idx >= tops.Length - 1) return;
			var cell = CellAtIndex(idx);
			// A cell that is not currently shown is left alone. Cocos2D's table asks the data
			// source for that index and adds the cell anyway.
			if (cell == null) return;
			Recycle(cell);
			Place(idx);
		}

		/// <summary>Bottom of cell idx in the container.</summary>
		float CellY(int idx)
		{
			return VerticalFillOrder == CCTableViewVerticalFillOrder.FillBottomUp ? tops[idx] : Container.ContentSize.Height - tops[idx + 1];
		}

		void Recycle(CCTableViewCell cell)
		{
			if (Delegate != null) Delegate.TableCellWillRecycle(this, cell);
			used.Remove(cell.Idx);
			freed.Enqueue(cell);
			cell.Idx = -1;
			if (cell.Parent == Container) Container.RemoveChild(cell, true);
		}

		void Place(int idx)
		{
			var cell = DataSource.TableCellAtIndex(this, idx);
			cell.Idx = idx;
			cell.Position = new CCPoint(0, CellY(idx));
			used[idx] = cell;
			if (cell.Parent == null) Container.AddChild(cell);
		}

		/// <summary>Keeps exactly the cells that are (partly) inside the view.</summary>
		protected override void OnScrolled()
		{
			float low = -ContentOffset.Y, high = low + ViewSize.Height;
			foreach (var cell in new List<CCTableViewCell>(used.Values))
			{
				float y = CellY(cell.Idx);
				if (y + tops[cell.Idx + 1] - tops[cell.Idx] <= low || y >= high) Recycle(cell);
			}
			for (int i = 0; i < tops.Length - 1; i++)
			{
				float y = CellY(i);
				if (y + tops[i + 1] - tops[i] > low && y < high && !used.ContainsKey(i)) Place(i);
			}
		}

		CCTableViewCell CellAt(CCTouch touch)
		{
			var p = Container.ConvertToNodeSpace(touch.Location);
			foreach (var cell in used.Values)
			{
				float y = CellY(cell.Idx);
				if (p.Y >= y && p.Y < y + tops[cell.Idx + 1] - tops[cell.Idx]) return cell;
			}
			return null;
		}

		public override bool TouchBegan(CCTouch touch)
		{
			if (!base.TouchBegan(touch)) return false;
			touchedCell = CellAt(touch);
			if (touchedCell != null && Delegate != null) Delegate.TableCellHighlight(this, touchedCell);
			return true;
		}

		public override void TouchMoved(CCTouch touch)
		{
			base.TouchMoved(touch);
			if (IsDragging && touchedCell != null)
			{
				if (Delegate != null) Delegate.TableCellUnhighlight(this, touchedCell);
				touchedCell = null;
			}
		}

		public override void TouchEnded(CCTouch touch)
		{
			base.TouchEnded(touch);
			var cell = touchedCell;
			touchedCell = null;
			// A release anywhere counts as a tap. Cocos2D's table reports TableCellTouched only
			// when the release point lies within the table's bounds.
			if (cell == null || IsDragging || Delegate == null) return;
			Delegate.TableCellUnhighlight(this, cell);
			if (cell.Idx >= 0) Delegate.TableCellTouched(this, cell);
		}
	}
}
