using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LNSSPlugIn
{
	/// <summary>
	/// Summary description for ListViewItemComparer.
	/// </summary>
	internal partial class ListViewItemComparer : IComparer
	{
		#region User32 Wrappers
		[DllImport("USER32.DLL")]
		public static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
		#endregion

		/// <summary> Keeps track of the selected column</summary>
		private int m_nColumn;

		/// <summary> Keep track of the sotr order.</summary>
		private SortOrder order;

		/// <summary> Class contructor</summary>
		public ListViewItemComparer()
		{
			m_nColumn = 0;
			order = SortOrder.Ascending;
		}
		public ListViewItemComparer(int p_nColumn, SortOrder order)
		{
			m_nColumn = p_nColumn;
			this.order = order;
		}

		/// <summary> Method used by the ListView.Sort method</summary>
		/// <param name="x">First ListViewItem</param>
		/// <param name="y">Second ListViewItem</param>
		public int Compare(object x, object y)
		{
			int nResult;
			try
			{
				// Cells that parse as dates on both rows compare chronologically; if either cell
				// fails to parse, the catch falls back to plain text comparison for that pair
				// only.
				DateTime dtDate1 = DateTime.Parse(((ListViewItem) x).SubItems[m_nColumn].Text);
				DateTime dtDate2 = DateTime.Parse(((ListViewItem) y).SubItems[m_nColumn].Text);
				nResult = DateTime.Compare(dtDate1, dtDate2);
			}
			catch
			{
				// Ordinal culture-aware string compare, so numeric text sorts lexically: "10"
				// comes before "9".
				nResult = string.Compare(((ListViewItem) x).SubItems[m_nColumn].Text, ((ListViewItem) y).SubItems[m_nColumn].Text);

			}
			// Descending simply negates the ascending result, so equal items stay equal (0 * -1 is
			// 0).
			if (order == SortOrder.Descending)
				nResult *= -1;

			return nResult;
		}

		/// <summary>
		/// Sets the ImageList for the ListView's header control.
		/// </summary>
		/// <param name="lv">List view control to set the header image list.</param>
		/// <param name="il">Image list to be added.</param>
		public static void SetHeaderImageList(ListView lv, ImageList il)
		{
			// HDM_SETIMAGELIST is HDM_FIRST (0x1200) plus 8, and LVM_GETHEADER is LVM_FIRST
			// (0x1000) plus 31.
			int HDM_SETIMAGELIST = 0x1200 + 8;
			int LVM_GETHEADER = 0x1000 + 31;
			// The header is a separate child window, so its handle must be fetched from the list
			// view before the image list can be attached to it.
			IntPtr hwndHeader = SendMessage(lv.Handle, LVM_GETHEADER, new IntPtr(0), new IntPtr(0));
			SendMessage(hwndHeader, HDM_SETIMAGELIST, new IntPtr(0), il.Handle);
		}

		/// <summary>
		/// Sets the image shown in a column header, from the list view's small image list.
		/// </summary>
		/// <param name="column">Column header to set the image on.</param>
		/// <param name="imageIndex">Index of the image: 1 ascending, 2 descending, 3 none.</param>
		public static void SetHeaderImage(ColumnHeader column, int imageIndex)
		{
			column.ImageIndex = imageIndex;
		}

		/// <summary> Perfomrs the sorting.</summary>
		/// <remarks> This method should be called whenever a sort is requested</remarks>
		public static void SortList(ListView lv, int columnIdx, SortOrder order)
		{
			// clear all sorting images
			for (int idx= 0; idx < lv.Columns.Count; idx++)
				SetHeaderImage(lv.Columns[idx], 3);

			// The sorter must be assigned before Sort is called, because Sort uses the current
			// ListViewItemSorter.
			lv.ListViewItemSorter = new ListViewItemComparer(columnIdx, order);
			lv.Sort();

			if (order == SortOrder.Ascending)
				SetHeaderImage(lv.Columns[columnIdx], 1);
			else
				SetHeaderImage(lv.Columns[columnIdx], 2);

		}
    }
}
