/*
 * Holds one Scans table row: session id, target, profile, creation date and completion flag.
 */
using System;
using System.Windows.Forms;
using ADODB;
using Microsoft.Win32;
using reporterCRMI;
using GfiLogging;
using AppPlugin;

namespace LNSSPlugIn
{
	internal struct ScanItem {
		public string strScanId;
		public string strScanTarget;
		public string strProfile;
		public DateTime dtScanDate;
		public bool bCompleted;
	}
}
