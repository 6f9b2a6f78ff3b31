/*
 * Keeps a navigation history for derived setup applets: a StringCollection of page URLs and an
 * index, both held in applet state. SetDefaultValues resets the list and sets the index to 0.
 * AddCurrentPage appends unique URLs, and the Increment and Decrement methods move the index. The
 * Retrieve methods read entries relative to the index: current is index-1, previous is index-2 and
 * next is index itself. Current and next drop any query string. CleanUpStateSettings removes both
 * entries.
 */
using System;
using System.Web.UI;
using System.Collections.Specialized;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>
	/// Base applet that keeps the list of visited pages and the current page index.
	/// </summary>
	public class StockAreaSetupBaseApplet : VisualApplet
	{
		#region Constants
		private const string	m_PAGE_LIST					= "PageList";
		private const string	m_PAGE_INDEX				= "PageIndex";
		#endregion

		/*******************************************************
		 * SetDefaultValues() method is called thru InitView().
		 * It returns a result.
		 * **************************************************/
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			this.SaveStateValue(m_PAGE_LIST, null);
			this.SaveStateValue(m_PAGE_INDEX, 0);
			
			StringCollection pageList = new StringCollection();
			if (pageList != null)
			{
				this.SaveStateValue(m_PAGE_LIST, pageList);
			}
			
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue(m_PAGE_LIST);
			this.ClearStateValue(m_PAGE_INDEX);
		}

		protected void AddCurrentPage(string strPageUrl)
		{
			StringCollection pageList = (StringCollection)(this.GetStateValue(m_PAGE_LIST));

			if (pageList != null)
			{
				// Only exact duplicate strings are skipped, so "A.aspx" and "A.aspx?x=1" are both
				// kept.
				if ( pageList.IndexOf(strPageUrl) == -1 )
				{
					pageList.Add(strPageUrl);
				}
			}
		}

		protected string RetrievePrevPage()
		{
			string strPage = "";

			StringCollection pageList = (StringCollection)(this.GetStateValue(m_PAGE_LIST));

			if (pageList != null)
			{
				int nPageIndex = (int)(this.GetStateValue(m_PAGE_INDEX));
				// Requires an index of at least 2; with list [A,B,C] and index 3 this returns B,
				// and the query string is kept.
				strPage = pageList[nPageIndex - 2];
			}

			return strPage;
		}

		protected string RetrieveCurrentPage()
		{
			string strPage = "";

			StringCollection pageList = (StringCollection)(this.GetStateValue(m_PAGE_LIST));

			if (pageList != null)
			{
				if (pageList.Count > 0)
				{
					int nPageIndex = (int)(this.GetStateValue(m_PAGE_INDEX));
				
					strPage = pageList[nPageIndex - 1];

					int nPos = strPage.IndexOf("?");
					// The query is cut only when '?' is past position 0, so "Page.aspx?id=5"
					// becomes "Page.aspx".
					if (nPos > 0)
					{
						strPage = strPage.Substring(0, nPos);
					}
				}
			}

			return strPage;
		}

		protected string RetrieveNextPage()
		{
			string strPage = "";

			StringCollection pageList = (StringCollection)(this.GetStateValue(m_PAGE_LIST));

			if (pageList != null)
			{
				if (pageList.Count > 0)
				{
					int nPageIndex = (int)(this.GetStateValue(m_PAGE_INDEX));
				
					// Requires the index to be less than Count; with list [A,B] and index 1 this
					// returns B.
					strPage = pageList[nPageIndex];

					int nPos = strPage.IndexOf("?");
					if (nPos > 0)
					{
						strPage = strPage.Substring(0, nPos);
					}
				}
			}

			return strPage;
		}

		protected void IncrementPageIndex()
		{
			int nPageIndex = (int)(this.GetStateValue(m_PAGE_INDEX));
			// The index is not checked against the list length.
			this.SaveStateValue(m_PAGE_INDEX, ++nPageIndex);
		}

		protected void DecrementPageIndex()
		{
			int nPageIndex = (int)(this.GetStateValue(m_PAGE_INDEX));
			this.SaveStateValue(m_PAGE_INDEX, --nPageIndex);
		}
		
		protected void DeleteAfterIndexTwo()
		{
			StringCollection pageList = (StringCollection)(this.GetStateValue(m_PAGE_LIST));

			if (pageList != null)
			{
				if (pageList.Count > 0)
				{	
					// The whole list is cleared and rebuilt with two fixed catalog pages; the
					// index is left as it was, and an empty list stays empty.
					pageList.Clear();
					AddCurrentPage("AddToCatalog.aspx");
					AddCurrentPage("AddToCatalogAdditionalInfo.aspx");
					
				}
			}
		}


	}
}
