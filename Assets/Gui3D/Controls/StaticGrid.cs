/*
 * Lays out children in a fixed grid of columns and rows. create sizes the cell and setting arrays
 * and must come before any other call. addChildren parents a child and records its cell, and
 * addChildrenSetting gives a cell an optional alignment. Each column is as wide as its widest
 * child and each row as tall as its tallest, measured with margins, and the grid's size is their
 * sum unless a size was set. correctCenter places rows top to bottom and columns left to right
 * from the top-left corner.
 */
using UnityEngine;
namespace Gui3D.Controls
{
	public class StaticGrid:MyGameObject
	{
		private MyGameObject[,] childrenMatrix;
		private ChildrenSetting[,] childrenSettingsMatrix;
	    /// <summary>
	    /// Zero means no size was set, so ActualDimentions computes one from the cells. Setting
	    /// zero again returns to the computed size.
	    /// </summary>
	    Vector3 actualDimentions = Vector3.zero;

		public StaticGrid()
		{
		
		}
		
		/// <summary>
		/// Arrays are indexed [col, row], so create(2, 1) makes two columns in one row. Every cell
		/// starts null, and null cells are skipped.
		/// </summary>
		public void create(int numcols, int numrows)
		{
			gameObject.name = "StaticGrid";
			childrenMatrix = new MyGameObject[numcols, numrows];
			childrenSettingsMatrix = new ChildrenSetting[numcols, numrows];
		}
		
		/// <summary>
		/// Indices outside the created range throw IndexOutOfRangeException. Adding to an occupied
		/// cell replaces the matrix entry, but the earlier child stays parented.
		/// </summary>
		public void addChildren(int col, int row, MyGameObject child)
		{
			AddChildren(child);

			childrenMatrix[col, row] = child;
		}
			
		public void addChildrenSetting(int col, int row, ChildrenSetting child)
		{
			childrenSettingsMatrix[col, row] = child;
		}
		
		public ChildrenSetting getChildrenSetting(int col, int row)
		{
			return childrenSettingsMatrix[col, row];
		}
		
		public MyGameObject getChildren(int col, int row)
		{
			return childrenMatrix[col, row];
		}
		
		/// <summary>
		/// Returns the largest margin-inclusive height in the row, or 0 when every cell in the row
		/// is empty.
		/// </summary>
		public float getRowHeight(int row)
		{
			float maxHeight = 0f;
			Vector2 dimentions = GridDimentions;
			for (int c = 0; c < dimentions.x; c += 1) {
				MyGameObject textBox = getChildren(c, row);
				if(textBox != null){
					Vector3 childHeight = textBox.MarginDimentions;
					if (childHeight.y > maxHeight) {
						maxHeight = childHeight.y;
					}
				}
			}
			return maxHeight;
		}
		
		public float getColWidth(int col)
		{
			float maxWidth = 0f;
			for (int r = 0; r < childrenMatrix.GetLength(1); r += 1) {
				MyGameObject textBox = getChildren(col, r);
				if(textBox != null){
					Vector3 childHeight = textBox.MarginDimentions;
					if (childHeight.x > maxWidth) {
						maxWidth = childHeight.x;
					}
				}
			}
			return maxWidth;
		}
		public Vector2 GridDimentions{
			get{
				if (this.childrenMatrix == null)
					return new Vector2(0,0);
				int colCount = this.childrenMatrix.GetLength(0);
				int rowCount = this.childrenMatrix.GetLength(1);
				return new Vector2(colCount,rowCount);
			}
		}
		
		public override Vector3 ActualDimentions {
			get{
				// A set size is returned unchanged and is not checked against the cells.
				if(actualDimentions != Vector3.zero){
					return actualDimentions;
				}

				Vector2 dimentions = GridDimentions;
				float totalWidth = 0f;

				for (int c = 0; c < dimentions.x; c++) {				
					totalWidth += getColWidth (c);
				}
				float totalHeight = 0;
				for (int r = 0; r < dimentions.y; r++) {
					totalHeight += getRowHeight(r);
				}
				return new Vector3(totalWidth, totalHeight, gameObject.transform.position.z);
			}
			set {
				actualDimentions = value;
			}
		}
		
		public override void correctCenter(bool animated = false)
		{
			Vector2 childrenCount = GridDimentions;
			// The layout origin comes from ActualDimentions, so a set size moves the top-left
			// start point even if the cells add up to something else.
			Vector3 m_dimentions = ActualDimentions;

			float[] colWidths = new float[(int)childrenCount.x];
			float[] rowHeights = new float[(int)childrenCount.y];

			for (int i = 0; i < colWidths.Length; i++) {
				colWidths[i] = getColWidth(i);
			}

			for (int i=0; i < rowHeights.Length; i++) {
				rowHeights[i] = getRowHeight(i);
			}

			// With rows 0.2 and 0.1 high, y starts at 0.15. Row 0 is centred at 0.05 and row 1 at
			// -0.1.
			float y = m_dimentions.y / 2f;

			for(int r = 0; r < childrenCount.y; r++) {
				float height = rowHeights[r];				
				float x = -m_dimentions.x / 2f;
				y -= height / 2f;
				for(int c = 0; c < childrenCount.x; c++) {
					MyGameObject child = getChildren(c, r);
					if(child == null){
						continue;
					}
					// Each child recentres and fixes its collider before it is placed and before
					// its margin size is read for the offsets.
					child.correctCenter(animated);
					child.correctColliderSize();
					float width = colWidths[c];
					x += width / 2f;
					
					float horizontalOffset = 0;
					float verticalOffset = 0;
					ChildrenSetting setting = getChildrenSetting(c,r);
					if(setting != null){
						switch(setting.HorizontalAligment){
						case ChildrenSetting.HorizontalAligmentOption.Left:
							// Left alignment in a cell 0.5 wide with a child 0.3 wide gives -0.1,
							// so the child's left edge meets the cell's left edge. Right alignment
							// gives +0.1.
							horizontalOffset = (child.MarginDimentions.x - width)/2;
							break;
						case ChildrenSetting.HorizontalAligmentOption.Right:
							horizontalOffset = -(child.MarginDimentions.x - width)/2;
							break;
						case ChildrenSetting.HorizontalAligmentOption.Center:
							break;
						}
						switch(setting.VerticalAligment){
						case ChildrenSetting.VerticalAligmentOption.Top:
							// For Top, a child 0.1 high in a row 0.2 high moves up by 0.05. For
							// Bottom, it moves down by the same amount.
							verticalOffset = -(child.MarginDimentions.y - height)/2;
							break;
						case ChildrenSetting.VerticalAligmentOption.Bottom:
							verticalOffset = (child.MarginDimentions.y - height)/2;
							break;
						case ChildrenSetting.VerticalAligmentOption.Center:
							break;
						}
					}
					// Every child is placed at local z -0.5.
					Vector3 itemPosition = new Vector3(x + horizontalOffset, y + verticalOffset, -0.5f);
					// Asymmetric margins move the content off-centre. For example, a left margin
					// of 0.04 with no right margin shifts it 0.02 to the right.
					itemPosition.x += (child.MarginProperty.Left - child.MarginProperty.Right)/2;
					itemPosition.y += (child.MarginProperty.Bottom - child.MarginProperty.Top)/2;
					child.transform.localPosition = itemPosition;
					x += width / 2f;
				}
				y -= height / 2f;
			}
		}
		
		/// <summary>
		/// Both axes default to Center. A cell with no setting is placed the same way.
		/// </summary>
		public class ChildrenSetting {
			public enum HorizontalAligmentOption {Left, Center, Right};
			public enum VerticalAligmentOption {Top, Center, Bottom};
			public HorizontalAligmentOption HorizontalAligment = HorizontalAligmentOption.Center;
			public VerticalAligmentOption VerticalAligment = VerticalAligmentOption.Center;
			
			public ChildrenSetting() {}
		}
}
}
