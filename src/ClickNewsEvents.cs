/*
 * Event arguments that hold an ID and a title, copied by the constructor into public fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AppMarket
{
	public class ClickNewsEvents : EventArgs
	{
		public int m_nID;
		public string m_strTitle;

		public ClickNewsEvents(int nID, string strTitle)
		{
			m_nID = nID;
			m_strTitle = strTitle;
		}
	}
}
