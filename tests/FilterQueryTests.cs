/*
 * Drives the LNSSFilterQuery dialog, built from a query name, a condition index, a value and the
 * templates path. Modal runs go through OnDialog, whose callback reads the controls and presses
 * Cancel so that ShowDialog returns. The callback stores values in locals, and the asserts on them
 * run afterwards, outside it. Validation is reached by reflection on ValidateUserInput, with
 * Answer pressing OK on any message box it shows.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class FilterQueryTests : Fixture
	{
		private const string m_strTemplatesPath = "\\Plug-ins\\LNSS\\";

		[Fact]
		public void ListsTheQueriesAndTheirConditions()
		{
			ListView listFilterConditions = null;
			string[] conditions = null;
			string strSummary = null;
			LNSSFilterQuery dialog = new LNSSFilterQuery("Computer name", 1, "web", m_strTemplatesPath);
			using (OnDialog(delegate(Form form)
			{
				// DoEvents handles pending messages first, so the lists and summary are read after
				// the dialog has loaded.
				Application.DoEvents();
				listFilterConditions = Get<ListView>(form, "listFilterConditions");
				ComboBox comboCondition = ((LNSSFilterQuery)form).comboCondition;
				conditions = new string[comboCondition.Items.Count];
				comboCondition.Items.CopyTo(conditions, 0);
				strSummary = Get<Label>(form, "labelSummary").Text;
				Press(form, "Cancel");
			}))
				Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
			Assert.Equal(42, listFilterConditions.Items.Count);
			Assert.Equal("Open UDP port", listFilterConditions.Items[41].Text);
			// Condition index 1 from the constructor picks "contains", which the summary repeats
			// with the value in brackets: Computer name contains [web].
			Assert.Equal(new string[] { "is", "contains", "is not" }, conditions);
			Assert.Equal("Computer name", dialog.labelCondition.Text);
			Assert.Equal("Computer name contains [web]", strSummary);
		}

		[Fact]
		public void ALostConditionSelectionGoesBackToTheLastCondition()
		{
			int nSelected = -1;
			LNSSFilterQuery dialog = new LNSSFilterQuery("Open UDP port", 1, "161", m_strTemplatesPath);
			using (OnDialog(delegate(Form form)
			{
				Application.DoEvents();
				ComboBox comboCondition = ((LNSSFilterQuery)form).comboCondition;
				try
				{
					// Clearing the selection must leave index 1, the condition the dialog opened
					// with; if the assignment throws, nSelected stays -1 and the assert below
					// fails.
					comboCondition.SelectedIndex = -1;
					nSelected = comboCondition.SelectedIndex;
				}
				catch (ArgumentOutOfRangeException)
				{
					// the dialog still closes, so the failure shows and the run goes on
				}
				Press(form, "Cancel");
			}))
				dialog.ShowDialog();
			Assert.Equal(1, nSelected);
		}

		[Fact]
		public void ChecksTheValueByThePropertysPosition()
		{
			// Blank text, letters in a count, a colon in a user name, a TCP port of 70000 and a
			// UDP port of 0 are refused, while 12, admin1 and 161 pass.
			Assert.False(Valid("Computer name", " "));
			Assert.False(Valid("Missing patches count", "12a"));
			Assert.True(Valid("Missing patches count", "12"));
			Assert.False(Valid("User name", "admin:1"));
			Assert.True(Valid("User name", "admin1"));
			Assert.False(Valid("Open TCP port", "70000"));
			Assert.False(Valid("Open UDP port", "0"));
			Assert.True(Valid("Open UDP port", "161"));
		}

		private static bool Valid(string p_strQuery, string p_strValue)
		{
			// Condition index 0 is used for every case, so only the property and the value decide
			// the outcome.
			LNSSFilterQuery dialog = new LNSSFilterQuery(p_strQuery, 0, p_strValue, m_strTemplatesPath);
			using (Answer("OK"))
				return (bool)Call(dialog, "ValidateUserInput");
		}

		[Fact]
		public void CutsTheValueTo128Characters()
		{
			LNSSFilterQuery dialog = new LNSSFilterQuery("Computer name", 0, "", m_strTemplatesPath);
			// The cut to 128 applies to text set in code, not only to typed input.
			dialog.textValue.Text = new string('x', 130);
			Assert.Equal(128, dialog.textValue.Text.Length);
		}
	}
}
