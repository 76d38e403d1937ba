/*
 * Mirrors the Win32 header-control item layout in declared field order, with IntPtr for pointer
 * and handle fields.
 */
using System;

namespace LNSSPlugIn
{
	/// <summary>
	/// Header Item Structure	
	/// </summary>
	internal struct HDITEM
	{
		public UInt32 mask;
		public Int32 cxy;
		public IntPtr pszText;
		public IntPtr hbm;
		public Int32 cchTextMax;
		public Int32 fmt;
		public IntPtr lParam;
		public Int32 iImage;
		public Int32 iOrder;
		public UInt32 type;
		public IntPtr pvFilter;
	}
}
