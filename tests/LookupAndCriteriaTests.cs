/*
 * Each test drives applets through text commands that Run sends to the shared host, writes seed
 * rows straight into the database with Sql, and then checks the printed lines of window, grid,
 * message-box and search output. The base constructor calls Reset before every test, so each test
 * starts with the schema loaded afresh, no window open and no access-rights variable set. Row keys
 * therefore restart for each test: the first stock area a test creates shows key 2, the next 3,
 * and so on. Grid commands pick rows by those keys.
 */
using System;
using Xunit;

namespace Welririx.Tests
{
	/// <summary>Stock area lookup (search, delete), audit criteria popup, stock information window and the framework rules they rest on.</summary>
	public class LookupAndCriteriaTests : HostTest
	{
		/// <summary>
		/// Seeds three handler rows. Two are AuditAddCriteria rows for StockInformation and one is
		/// for another event, so the criteria popup should list only the first two. Fast movers
		/// gets key 2 and Costly parts key 3.
		/// </summary>
		const string Criteria = "INSERT INTO CORE.EVTHANDLER (FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES "
			+ "('Inventory', 'StockInformation', 'AuditAddCriteria', 'Fast movers'), "
			+ "('Inventory', 'StockInformation', 'AuditAddCriteria', 'Costly parts'), "
			+ "('Inventory', 'StockInformation', 'OtherEvent', 'Other event');";

		public LookupAndCriteriaTests(HostFixture host) : base(host) { }

		void CreateArea(string name, params string[] gestures)
		{
			// The save must move the page to PostAddStockArea.aspx. A failed save stops the test
			// here, before any lookup runs.
			Run("open StockAreaSetupApplet", "set EBStockArea " + name);
			Run(gestures);
			Assert.Contains("PostAddStockArea.aspx", Run("call SaveStockArea"));
			Run("close");
		}

		string Lookup(params string[] gestures)
		{
			// Searches once with empty criteria, so the grid lists every non-deleted area before
			// the gestures run.
			Run("open StockAreaLookupApplet", "call PerformSearch");
			return Run(gestures);
		}

		[Fact]
		public void SelectedStockAreaIsDeletedAndGoneFromTheSearch()
		{
			CreateArea("Main");
			CreateArea("Second");

			// Main and Second get keys 2 and 3, so "select 3" picks Second. The last line must
			// then show only Main, with key 2.
			string output = Lookup("show", "grid gdStockAreaLookup select 3", "call OnStockAreaDelete", "show", "call OnDeleteConfirmOK", "show");

			Assert.Contains("- Main |", output);
			Assert.Contains("window opened: /StockAreaSetup/StockAreaDeleteConfirm.aspx", output);
			Assert.Contains("tbStockAreaDeleteConfirm:   Delete Stock Area(s) ?", output);
			Assert.Contains("search: 1 found", output);
			Assert.EndsWith("- Main |  |  |  | 2" + Environment.NewLine, output);
			output = Run("close", "open StockAreaLookupApplet", "call PerformSearch", "show");
			Assert.Contains("applet closed: StockAreaLookupApplet", output);
			Assert.Contains("search: 1 found", output);
			Assert.DoesNotContain("Second", output);
		}

		[Fact]
		public void TypedCriteriaNarrowTheSearchAndTheListAfterADeleteKeepsThem()
		{
			// Old is stored with DELETED set to 1. The lookup must skip it, which the next assert
			// checks with "0 found".
			Sql("INSERT INTO INVENTORY.STKAREA (STKAREAKEY, STKAREA, DELETED) VALUES (2, 'East', 0), (3, 'West', 0), (4, 'Old', 1), (5, 'North', 0);");
			Run("open StockAreaLookupApplet");
			Assert.Contains("search: 0 found", Run("set EBStockArea Old", "call PerformSearch"));
			string output = Run("set EBStockArea West", "call PerformSearch", "show");
			Assert.Contains("search: 1 found", output);
			Assert.Contains("- West |", output);

			// The empty criterion finds East, West and North (keys 2, 3 and 5). Selecting 2 and 3
			// deletes East and West, and the criteria box stays empty afterwards.
			output = Run("set EBStockArea \"\"", "call PerformSearch", "grid gdStockAreaLookup select 2 3", "call OnStockAreaDelete", "call OnDeleteConfirmOK", "show");
			Assert.Contains("search: 3 found", output);
			Assert.Contains("StockAreaLookup_EBStockArea = " + Environment.NewLine, output);
			output = Run("call PerformSearch", "show");
			Assert.Contains("search: 1 found", output);
			Assert.Contains("- North |", output);
		}

		[Fact]
		public void DeleteWithoutSelectionOrCancelledDeletesNothing()
		{
			CreateArea("Main");

			// The first delete has no selection and must only raise the message box. The second is
			// cancelled, so the single area, Main, survives.
			string output = Lookup("call OnStockAreaDelete", "grid gdStockAreaLookup select 2", "call OnStockAreaDelete", "call OnDeleteConfirmCancel", "call PerformSearch", "show");

			Assert.Contains("message box: Select at least one stock area.", output);
			Assert.Contains("window closed: /StockAreaSetup/StockAreaDeleteConfirm.aspx", output);
			Assert.DoesNotContain("DeleteStockArea", output);
			Assert.Contains("search: 1 found", output);
			Assert.Contains(" Main |  |  |  | 2", output);
		}

		[Fact]
		public void StockedAreasAreRefusedWhetherTheStockIsInALocationOrNot()
		{
			Sql("INSERT INTO INVENTORY.PRTCAT (PRTNO, PRTDESC, COSTMETHOD) VALUES ('P1', 'Bolt', 'FIFO');");
			CreateArea("Shelved", "call OpenLocationStockInformationWin", "set ebLocationName A1", "set ebPartNumber P1", "set ebQtyperUnitofIssue 1", "call SaveLocationStockInformation");
			CreateArea("Loose", "grid gdPartStockInformation add", "set ebPartNumber P1", "set ebQtyperUnitofIssue 1", "call SavePartStockInformation");
			CreateArea("Empty");
			// Gives five units to every stock row that the two stocked areas created. Shelved
			// holds its stock through a location and Loose without one.
			Sql("INSERT INTO INVENTORY.PRTLOT (STKKEY, QTY) SELECT STKKEY, 5 FROM INVENTORY.PRTSTK WHERE STKKEY > 1;");

			// Keys 2, 3 and 4 are Shelved, Loose and Empty. Only Empty may go, which leaves 2
			// found.
			string output = Lookup("grid gdStockAreaLookup select 2 3 4", "call OnStockAreaDelete", "call OnDeleteConfirmOK", "show");

			Assert.Contains("message box: The stock area(s) 'Shelved', 'Loose' still hold stock and cannot be deleted.", output);
			Assert.Contains("search: 2 found", output);
			Assert.Contains("- Loose |", output);
			Assert.Contains("- Shelved |", output);
			Assert.DoesNotContain("- Empty |", output);
		}

		[Fact]
		public void AreaWithoutTheAccessRightIsNotDeleted()
		{
			CreateArea("Main");
			CreateArea("Second");
			// The right names only Main. Deleting Second is refused with a message, while Main is
			// deleted. Reset clears the variable, so it does not reach later tests.
			Environment.SetEnvironmentVariable("WELRIRIX_ACCESSRIGHTS", "Inventory Control/Stock Area/Main");

			string output = Lookup("grid gdStockAreaLookup select 2 3", "call OnStockAreaDelete", "call OnDeleteConfirmOK", "show");

			Assert.Contains("message box: You do not have the access right to delete the stock area(s) 'Second'.", output);
			Assert.Contains("- Second |", output);
			Assert.DoesNotContain("- Main |", output);
		}

		[Fact]
		public void DeletedCriteriaFormulaIsNoLongerListed()
		{
			Sql(Criteria);

			// Deleting row 3 removes Costly parts. Reopening the popup must then list only Fast
			// movers, and never the OtherEvent row.
			string output = Run("open StockAreaSetupApplet", "call OnAuditCriteriaFormulaPopup from gdAudits!gcAuditCriteria", "grid CalcGrid delete 3", "close",
				"call OnAuditCriteriaFormulaPopup from gdAudits!gcAuditCriteria", "show");

			Assert.DoesNotContain("error", output);
			Assert.EndsWith("grid CalcGrid: FormulaName | intName" + Environment.NewLine + "    - Fast movers | 2" + Environment.NewLine, output);
		}

		[Fact]
		public void CodingOrEditingACriteriaReListsTheFormulasWhenTheEditorCloses()
		{
			Sql(Criteria);
			Run("open StockAreaSetupApplet", "call OnAuditCriteriaFormulaPopup from gdAudits!gcAuditCriteria");

			// The editor opens as another module's window that waits for an answer. The row
			// inserted meanwhile must appear once "return" closes it, with key 5 after keys 2 to
			// 4.
			string output = Run("call CodeNewCalculation", "show");
			Assert.Contains("window opened: Welririx.EventMaintenance.CodeEventApplet Welririx.Inventory.StockInformation, AuditAddCriteria, component (answer", output);
			Assert.Contains("window: Welririx.EventMaintenance.CodeEventApplet", output);
			Assert.Contains("(waits for return <value> or cancel)", output);
			Sql("INSERT INTO CORE.EVTHANDLER (FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES ('Inventory', 'StockInformation', 'AuditAddCriteria', 'Slow movers');");
			Assert.Contains("- Slow movers | 5", Run("return", "show"));

			// Editing row 2 passes key 2 to the editor. The cancel below must re-list the formulas
			// as well, which the renamed Very fast movers row shows.
			output = Run("grid CalcGrid update 2", "show");
			Assert.Contains("window opened: Welririx.EventMaintenance.CodeEventApplet Welririx.Inventory.StockInformation, AuditAddCriteria, component, , 2", output);
			Sql("UPDATE CORE.EVTHANDLER SET DISPLAYNAME = 'Very fast movers' WHERE HANDLERKEY = 2;");
			output = Run("cancel", "show");
			Assert.Contains("page: AuditCriteriaPopup.aspx", output);
			Assert.Contains("- Very fast movers | 2", output);
		}

		[Fact]
		public void StockInformationAppletOpensItsWindow()
		{
			// The closing "show" must report that no window is open. This proves that closing the
			// applet's only window leaves nothing behind.
			string output = Run("open StockInformationApplet", "show", "close", "show");

			Assert.Contains("window opened: /StockAreaSetup/StockInformation.aspx", output);
			Assert.Contains("ebPartNumber =  (required)", output);
			Assert.Contains("applet closed: StockInformationApplet", output);
			Assert.Contains("no window is open", output);
		}
	}
}
