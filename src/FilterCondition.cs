/*
 * Groups a filter condition's name, condition, operator, value and per-scan flag.
 */
namespace LNSSPlugIn
{
	internal struct FilterCondition
	{
		public string strName;
		public string strCondition;
		public int nCondition;
		public string strOperator;
		public string strValue;
		public bool bPerScan;
	}
}
