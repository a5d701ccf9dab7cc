/*
 * Title whose text changes through an animation: SetText loads textAni and starts TextChange, and
 * on completion the storyboard stops and text takes the new string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AppMarket
{
	public partial class SubPageTitle : UserControl
	{
		public SubPageTitle()
		{
			InitializeComponent();
		}

		public void SetText(string strText)
		{
			this.textAni.Text = strText;
			this.TextChange.Begin();
		}

		private void TextChange_Completed(object sender, EventArgs e)
		{
			this.TextChange.Stop();
			this.text.Text = this.textAni.Text;
		}
	}
}
