/*
 * Drives the stock area viewer through the host with text gestures and checks the text output.
 * Areas fills storage with two parts, two stock areas, and their locations and stock information.
 * View inserts it and opens the viewer on a key; tests that must change the fixture insert it
 * themselves, because View would insert it a second time. Changes are checked through Reload,
 * which reopens the viewer so that values are read back from storage rather than from the form.
 * Access rights come from the environment variable named by Rights, and Stock adds lot quantities
 * where stock blocks a delete.
 */
using System;
using Xunit;

namespace Welririx.Tests
{
	/// <summary>Stock area viewer: view, update, locations, parts without a location, audit codes, next/previous, popups and the rules they rest on.</summary>
	public class ViewerTests : HostTest
	{
		// Main (2): location A1 (3) empty, B2 (4) holding lot-tracked part P1 (stock information 2); P2 without a location (stock information 3). Spare (3): nothing.
		const string Areas = "INSERT INTO INVENTORY.PRTCAT (PRTKEY, PRTNO, PRTDESC, COSTMETHOD, LOTTRACK) VALUES (2, 'P1', 'Bolt', 'FIFO', 1), (3, 'P2', 'Nut', 'AVG', 0);"
			+ "INSERT INTO INVENTORY.STKAREA (STKAREAKEY, STKAREA, STKDESC, COSTMETHOD, ASSETTYPE) VALUES (2, 'Main', 'Main store', 'FIFO', ''), (3, 'Spare', 'Spares', 'LIFO', 'Truck');"
			+ "INSERT INTO INVENTORY.PRTLOC (STKLOCKEY, STKAREAKEY, STKLOC, LOCDESC) VALUES (2, 2, ' ', ''), (3, 2, 'A1', 'Shelf'), (4, 2, 'B2', 'Bin'), (5, 3, ' ', '');"
			+ "INSERT INTO INVENTORY.PRTSTK (STKKEY, PRTKEY, STKLOCKEY, STKAREAKEY, PRIMLOC, QTYPERUOI, CANORDER, BIDPERIOD, REORDLVL) VALUES "
			+ "(2, 2, 4, 2, 'Y', 1, 'Y', 7, 4), (3, 3, 2, 2, 'N', 1, 'N', 0, 0);";
		/// <summary>
		/// Gives stock information 2 (P1 at B2) a lot of 5 and stock information 3 (P2 without a
		/// location) a lot of 2, so both hold stock. Tests insert it before calling View.
		/// </summary>
		const string Stock = "INSERT INTO INVENTORY.PRTLOT (STKKEY, QTY) VALUES (2, 5), (3, 2);";
		/// <summary>
		/// Set to "Inventory Control/Stock Area/" plus an area name, it gives edit rights to that
		/// area only in these tests: with Spare, Main refuses changes and Spare shows Save; with
		/// Main, Spare hides its edit button.
		/// </summary>
		const string Rights = "WELRIRIX_ACCESSRIGHTS";

		public ViewerTests(HostFixture host) : base(host) { }

		/// <summary>
		/// Callers insert any extra rows before View. View then loads Areas, opens the viewer on
		/// the stock area key and runs the gestures, returning only their output.
		/// </summary>
		string View(int key, params string[] gestures)
		{
			Sql(Areas);
			Run("open StockAreaInfoViewerApplet " + key);
			return Run(gestures);
		}

		static int Count(string output, string text)
		{
			// Splitting on the text gives one piece more than there are occurrences: "x ab y ab"
			// split on "ab" gives three pieces, so Count returns 2.
			return output.Split(new[] { text }, StringSplitOptions.None).Length - 1;
		}

		string Reload(int key)
		{
			// The viewer is closed and opened again on the same key, so the values shown come from
			// storage, not from the form that made the change.
			return Run("close", "open StockAreaInfoViewerApplet " + key, "show");
		}

		[Fact]
		public void ViewerShowsTheStockAreaByKeyWithItsTabs()
		{
			// This does what View does with no gestures, step by step, so that the opening output
			// itself can be checked.
			Sql(Areas);
			string output = Run("open StockAreaInfoViewerApplet 2", "show");

			Assert.Contains("window opened: /StockAreaSetup/StockAreaViewer.aspx", output);
			Assert.Contains("button btnEdit visible", output);
			Assert.Contains("EBStockArea = Main (required) (disabled)", output);
			Assert.Contains("StockAreaViewer_Information_DDBCostingMethod = FIFO [Average=AVERAGE, FIFO=FIFO, LIFO=LIFO]", output);
			// Location rows start with their key. A1 has no stock information, so it shows 0
			// parts, None and No, while B2 shows P1 as primary.
			Assert.Contains("- 4 | B2 | Bin | 0 |  | 1 | P1 | Yes", output);
			Assert.Contains("- 3 | A1 | Shelf | 0 |  | 0 | None | No", output);
			// P2's row ends with its stock information key, 3 in the fixture.
			Assert.Contains("- P2 | Nut | 3", output);
		}

		[Fact]
		public void LoadFailureShowsLoadErrorAndNoWindow()
		{
			// Dropping PRTSTK makes the load fail, and the viewer shows a message instead of
			// opening a window.
			Sql(Areas + "DROP TABLE INVENTORY.PRTSTK;");
			string output = Run("open StockAreaInfoViewerApplet 2", "show");

			Assert.Contains("message box: The stock area could not be loaded.", output);
			Assert.DoesNotContain("window opened", output);
			Assert.Contains("no window is open", output);
		}

		[Fact]
		public void WithoutTheStockAreasRightEditIsHiddenAndEveryChangeRefused()
		{
			// The right covers Spare only, so Main (key 2) refuses every change.
			Environment.SetEnvironmentVariable(Rights, "Inventory Control/Stock Area/Spare");
			string output = View(2, "set EBDescription Changed", "call UpdateStockArea", "grid gdStockLocation add",
				"grid gdStockLocation update 4", "grid gdStockLocation delete 3", "grid gdPartStockInformation add", "grid gdPartStockInformation update P2",
				"grid gdPartStockInformation delete P2");

			// One update plus an add, an update and a delete on each of the two grids gives seven
			// refusals, and none of the refused gestures opens a window.
			Assert.Equal(7, Count(output, "message box: You do not have the access right to change this stock area."));
			Assert.DoesNotContain("window opened", output);
			output = Reload(2);
			Assert.Contains("EBDescription = Main store", output);
			Assert.Contains("- 3 | A1 | Shelf", output);
			Assert.Contains("- P2 | Nut | 3", output);
			// Without the right, the edit button is hidden and no Save is bound to
			// UpdateStockArea; Spare, which the right covers, does show Save.
			Assert.Contains("button btnEdit hidden", output);
			Assert.DoesNotContain("-> UpdateStockArea", output);
			Assert.Contains("[Save] -> UpdateStockArea", Run("close", "open StockAreaInfoViewerApplet 3", "show"));
		}

		[Fact]
		public void UpdateStockAreaSavesTheInformationTab()
		{
			// One UpdateStockArea saves all three Information tab fields.
			string output = View(2, "set EBDescription \"Front store\"", "set CBAreMultiplesPerLocationAllowed true", "set DDBCostingMethod LIFO", "call UpdateStockArea");

			Assert.Contains("record updated", output);
			output = Reload(2);
			Assert.Contains("EBDescription = Front store", output);
			Assert.Contains("StockAreaViewer_Information_CBAreMultiplesPerLocationAllowed = True", output);
			Assert.Contains("StockAreaViewer_Information_DDBCostingMethod = LIFO", output);
		}

		[Fact]
		public void AutoRequisitionedPartNeedsAValidAdministrator()
		{
			// The lowercase 'y' on P2's stock information makes it requisitioned automatically, so
			// Main then needs an administrator.
			Sql(Areas + "UPDATE INVENTORY.PRTSTK SET AUTOREQ = 'y' WHERE STKKEY = 3;");
			Run("open StockAreaInfoViewerApplet 2");
			// The first update fails without an administrator and the second because NOBODY is not
			// an employee; neither stores anything, and the ADMIN update stores both changes.
			string output = Run("set EBDescription Changed", "call UpdateStockArea", "set ebAdministrator NOBODY", "call UpdateStockArea");

			Assert.Contains("validation StockAreaViewer_Information_ebAdministrator: An administrator is required because parts of this stock area are requisitioned automatically.", output);
			Assert.Contains("error: 'NOBODY' is not an employee.", output);
			Assert.DoesNotContain("record updated", output);
			Assert.Contains("record updated", Run("set ebAdministrator ADMIN", "call UpdateStockArea"));
			output = Reload(2);
			Assert.Contains("EBDescription = Changed", output);
			Assert.Contains("StockAreaViewer_Information_ebAdministrator = ADMIN", output);
		}

		[Fact]
		public void LocationsAreAddedEditedAndDeleted()
		{
			// C3 takes P2, which until then had only stock information without a location, and
			// becomes P2's primary location.
			string output = View(2, "grid gdStockLocation add", "set ebLocationName C3", "set ebPartNumber P2", "set ebQtyperUnitofIssue 1", "call SaveLocationStockInformation",
				"grid gdStockLocation update 3", "show", "set ebLocationDescription \"Top shelf\"", "call SaveLocationStockInformation", "grid gdStockLocation delete 4", "show");

			Assert.Contains("window opened: /StockAreaSetup/LocationStockInformation.aspx (Location Stock Information)", output);
			Assert.Contains("message box: Location 'C3' is now the primary location of part 'P2'.", output);
			// A1 has no stock information, so its window shows Delete Stock Information disabled.
			Assert.Contains("[Delete Stock Information] -> OnDeleteStockInformation (disabled)", output);
			Assert.Contains("ebLocationName = A1 (required)", output);
			output = Reload(2);
			// C3 reloads with key 6, the next key after the fixture's location keys 2 to 5.
			Assert.Contains("- 6 | C3 |  | 0 |  | 1 | P2 | Yes", output);
			Assert.Contains("- 3 | A1 | Top shelf", output);
			// B2 holds no lots here, because Stock is not inserted, so its row is deleted.
			Assert.DoesNotContain("B2", output);
		}

		[Fact]
		public void LocationSaveRules()
		{
			// Four saves are each refused for a different reason: no quantity per unit of issue,
			// automatic requisition without an administrator, a reorder level with no part, and
			// the taken name A1.
			string output = View(2, "grid gdStockLocation add", "set ebLocationName D4", "set ebPartNumber P2", "call SaveLocationStockInformation",
				"set ebQtyperUnitofIssue 1", "set cbAutomaticRequisition true", "call SaveLocationStockInformation",
				"set cbAutomaticRequisition false", "set ebPartNumber \"\"", "set ebReorderLevel 5", "call SaveLocationStockInformation",
				"grid gdStockLocation add", "set ebLocationName A1", "call SaveLocationStockInformation");

			Assert.Contains("validation ebQtyperUnitofIssue: Specify the quantity per unit of issue.", output);
			Assert.Contains("message box: A stock area administrator is required when a part is requisitioned automatically.", output);
			// After this message D4 is still stored, without a part, as the reload shows.
			Assert.Contains("message box: No stock information is stored for a part at this location.", output);
			Assert.Contains("error: Location 'A1' already exists in the stock area.", output);
			output = Reload(2);
			Assert.Contains("| D4 |  | 0 |  | 0 | None | No", output);
			// The refused A1 leaves exactly one A1 row.
			Assert.Equal(1, Count(output, "| A1 |"));
		}

		[Fact]
		public void StockedLocationAndItsStockInformationAreNotDeleted()
		{
			// With the lots from Stock in place, B2's stock information holds 5 of P1.
			Sql(Stock);
			// Deleting B2's row and then its stock information are both refused. The window in
			// between shows the on-hand quantity and the part number disabled, and the lot
			// tracking label for P1.
			string output = View(2, "grid gdStockLocation delete 4", "grid gdStockLocation update 4", "show", "call OnDeleteStockInformation", "call OnDeleteConfirmOK");

			Assert.Contains("message box: The location still holds stock and cannot be deleted.", output);
			Assert.Contains("ebOnHand = 5 (disabled)", output);
			Assert.Contains("ebPartNumber = P1 (required) (disabled)", output);
			Assert.Contains("lblSerialPart: This part is tracked by lot or serial number.", output);
			Assert.Contains("message box: The part still has stock and its stock information cannot be deleted.", output);
			Assert.Contains("- 4 | B2 | Bin | 0 |  | 1 | P1 | Yes", Reload(2));
		}

		[Fact]
		public void StockInformationOfALocationIsDeletedAfterConfirmation()
		{
			// The first confirmation is cancelled and the second confirmed, which closes the
			// location window.
			string output = View(2, "grid gdStockLocation update 4", "call OnDeleteStockInformation", "show", "call OnDeleteConfirmCancel",
				"call OnDeleteStockInformation", "call OnDeleteConfirmOK");

			Assert.Contains("window opened: /StockAreaSetup/StockInformationDeleteConfirm.aspx (Stock Information Delete Confirm)", output);
			Assert.Contains("[OK] -> OnDeleteConfirmOK", output);
			Assert.Contains("window closed: /StockAreaSetup/LocationStockInformation.aspx", output);
			// B2 stays as a location but no longer holds a part.
			Assert.Contains("- 4 | B2 | Bin | 0 |  | 0 | None | No", Reload(2));
		}

		[Fact]
		public void RefusedStockInformationDeleteIsRolledBackAndHoldsNoLock()
		{
			// The trigger fails any PRTSTK update that sets DELETED to 1, so the database refuses
			// the stock information delete with the trigger's message.
			Sql("DELIMITER //\nCREATE TRIGGER INVENTORY.REFUSE BEFORE UPDATE ON INVENTORY.PRTSTK FOR EACH ROW"
				+ " IF NEW.DELETED = 1 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The delete is refused.'; END IF//\n");
			string output = View(2, "grid gdStockLocation update 4", "call OnDeleteStockInformation", "call OnDeleteConfirmOK");

			Assert.Contains("error: The delete is refused.", output);
			// With a one-second lock wait, this update on the same row fails the test if the
			// refused delete still holds its row lock.
			Sql("SET SESSION innodb_lock_wait_timeout = 1; UPDATE INVENTORY.PRTSTK SET REORDLVL = 5 WHERE STKKEY = 2;");
		}

		[Fact]
		public void PartsWithoutALocationAreAddedFromThePartPopupEditedAndDeleted()
		{
			// The part popup returns P1, and the window then shows order settings matching P1's
			// stock information at B2 (CANORDER 'Y', BIDPERIOD 7, REORDLVL 4) and FIFO costing. P1
			// is deleted from the grid later in the same run.
			string output = View(2, "grid gdPartStockInformation add", "call OpenPartPopup from ebPartNumber", "return P1", "show", "set ebQtyperUnitofIssue 2",
				"call SavePartStockInformation", "grid gdPartStockInformation update P2", "set ebReorderLevel 9", "call SavePartStockInformation",
				"grid gdPartStockInformation delete P1");

			Assert.Contains("window opened: Welririx.Inventory.Setup.PartPopupApplet", output);
			Assert.Contains("ebPartDescription = Bolt", output);
			Assert.Contains("cbAllowOrdering = True", output);
			Assert.Contains("ebNormalBidPeriod = 7", output);
			Assert.Contains("ebReorderLevel = 4", output);
			Assert.Contains("DDBCostingMethod = FIFO", output);
			Assert.Contains("window closed: /StockAreaSetup/StockInformation.aspx", output);
			output = Reload(2);
			// Reload shows that P1 is not stored without a location and that P2's reorder level 9
			// was kept.
			Assert.DoesNotContain("- P1 | Bolt", output);
			Assert.Contains("ebReorderLevel = 9", Run("grid gdPartStockInformation update P2", "show"));
		}

		[Fact]
		public void TypedPartNumberCopiesThePartsOrderSettingsAndCostingMethod()
		{
			// Typing the number, without the popup, fills the same four values.
			string output = View(2, "grid gdPartStockInformation add", "set ebPartNumber P1", "show");

			Assert.Contains("cbAllowOrdering = True", output);
			Assert.Contains("ebNormalBidPeriod = 7", output);
			Assert.Contains("ebReorderLevel = 4", output);
			Assert.Contains("DDBCostingMethod = FIFO", output);
		}

		[Fact]
		public void PartsWithoutALocationRules()
		{
			Sql(Stock);
			// With Stock in place P2 holds 2, which shapes what follows: P2 cannot be added again,
			// its delete leaves it stored, and locations cannot be required while it stays.
			string output = View(2, "grid gdPartStockInformation add", "call OpenPartPopup from ebPartNumber", "cancel", "set ebPartNumber XX", "call SavePartStockInformation",
				"set ebPartNumber P2", "set ebQtyperUnitofIssue 1", "call SavePartStockInformation", "grid gdPartStockInformation delete P2",
				"set CBLocationsRequired true", "show", "grid gdPartStockInformation add");

			Assert.Contains("validation ebPartNumber: The part number is not valid.", output);
			Assert.Contains("message box: This part has already been added to the location.", output);
			Assert.Contains("message box: Locations cannot be required while parts without a location are stored in this stock area.", output);
			Assert.Contains("StockAreaViewer_Information_CBLocationsRequired = False", output);
			// The locations-required box was refused, so adding a part without a location still
			// opens the Stock Information window, as the last output shows.
			Assert.DoesNotContain("message box: Parts without a location can only be added", output);
			Assert.EndsWith("window opened: /StockAreaSetup/StockInformation.aspx (Stock Information)" + Environment.NewLine, output);
			output = Reload(2);
			// There is exactly one P2 row: it was neither added a second time nor deleted.
			Assert.Equal(1, Count(output, "- P2 | Nut | 3"));
		}

		[Fact]
		public void LocationsRequiredRefusesPartsWithoutALocation()
		{
			// Spare stores no part without a location, so requiring locations is accepted without
			// any message.
			string output = View(3, "set CBLocationsRequired true", "call UpdateStockArea");

			Assert.DoesNotContain("message box", output);
			output = Reload(3);
			Assert.Contains("StockAreaViewer_Information_CBLocationsRequired = True", output);
			// Once the rule is stored, an add is refused with a message instead of opening the
			// window.
			Assert.Contains("message box: Parts without a location can only be added when locations are not required.", Run("grid gdPartStockInformation add"));
		}

		[Fact]
		public void MultiplePartsLocationHoldsSeveralPartsAndKeepsMultiplesAllowed()
		{
			// Multiples are saved as on with UpdateStockArea before M1 is added, so the new
			// location opens the multiple-part window. There P1 and P2 are each saved through
			// their own Stock Information window.
			string output = View(2, "set CBAreMultiplesPerLocationAllowed true", "call UpdateStockArea", "grid gdStockLocation add", "set ebLocationName M1",
				"grid gdPartStockInformation add", "set ebPartNumber P1", "set ebQtyperUnitofIssue 1", "call SavePartStockInformation",
				"grid gdPartStockInformation add", "set ebPartNumber P2", "set ebQtyperUnitofIssue 1", "call SavePartStockInformation", "show",
				"call SaveLocationMultiPartStockInformation", "show");

			Assert.Contains("window opened: /StockAreaSetup/LocationMultipleStockInformation.aspx (Location Stock Information)", output);
			Assert.Contains("- P1 | Bolt | False", output);
			Assert.Contains("- P2 | Nut | False", output);
			// M1 reloads with key 6, two parts and Multiple Parts in place of a part number.
			Assert.Contains("- 6 | M1 |  | 0 |  | 2 | Multiple Parts | Yes", output);
			// With two parts on M1, the box cannot be cleared and stays True.
			output = Run("set CBAreMultiplesPerLocationAllowed false", "show");
			Assert.Contains("message box: A location holds more than one part, so multiple parts per location must stay allowed.", output);
			Assert.Contains("StockAreaViewer_Information_CBAreMultiplesPerLocationAllowed = True", output);
			output = Run("grid gdStockLocation update 6", "grid gdPartStockInformation delete P2", "call SaveLocationMultiPartStockInformation", "show");
			Assert.Contains("window opened: /StockAreaSetup/LocationMultipleStockInformation.aspx", output);
			// Left with only P1, M1 shows it but not as primary, since the fixture makes B2 P1's
			// primary location.
			Assert.Contains("- 6 | M1 |  | 0 |  | 1 | P1 | No", output);
		}

		[Fact]
		public void AuditCodesAreAddedAndUpdatedThroughTheGrid()
		{
			// Handler key 2 makes "Big parts" a valid criterion, and in the popup grid "select 2"
			// picks it.
			Sql("INSERT INTO CORE.EVTHANDLER (HANDLERKEY, FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES (2, 'Inventory', 'StockInformation', 'AuditAddCriteria', 'Big parts');");
			// C1 gets its criterion through the popup and C2 is added bare; then row 2 gets Weekly
			// and Big parts and row 3 has its criterion cleared. A second C1 and a C3 with Nope
			// are refused.
			string output = View(2, "grid gdAudits add gcAuditCode=C1 gcAuditDescription=Monthly", "call OnAuditCriteriaFormulaPopup from gdAudits!gcAuditCriteria",
				"grid CalcGrid select 2", "call OnNavSelect", "grid gdAudits add gcAuditCode=C2", "grid gdAudits update 2 gcAuditDescription=Weekly \"gcAuditCriteria=Big parts\"",
				"grid gdAudits update 3 gcAuditCriteria=", "grid gdAudits add gcAuditCode=C1", "grid gdAudits add gcAuditCode=C3 gcAuditCriteria=Nope");

			Assert.Contains("window opened: /StockAreaSetup/AuditCriteriaPopup.aspx (Formula Popup)", output);
			Assert.Contains("validation StockAreaViewer_AuditCodes_gdAudits!gcAuditCode: This audit code has already been added.", output);
			Assert.Contains("validation StockAreaViewer_AuditCodes_gdAudits!gcAuditCriteria: The audit criteria is not valid.", output);
			// The added rows reload with keys 2 and 3, so grid adds and updates are stored without
			// UpdateStockArea.
			output = Reload(2);
			Assert.Contains("- 2 | C1 | Weekly | Big parts | 2", output);
			Assert.Contains("- 3 | C2 |  |  | 1", output);
			Assert.DoesNotContain("C3", output);
		}

		[Fact]
		public void AuditCodeDeletedInTheGridIsDeletedWhenTheStockAreaIsUpdated()
		{
			Sql("INSERT INTO INVENTORY.AUDITDEF (AUDITKEY, STKAREAKEY, AUDITCODE, AUDITDESC) VALUES (2, 2, 'S1', 'Weekly'), (3, 2, 'S2', 'Monthly');");
			// Unlike an add, deleting S1 in the grid takes effect with the UpdateStockArea that
			// follows.
			Assert.Contains("record updated", View(2, "grid gdAudits delete 2", "call UpdateStockArea"));
			string output = Reload(2);
			Assert.DoesNotContain("S1", output);
			Assert.Contains("- 3 | S2 | Monthly |  | 1", output);
		}

		[Fact]
		public void AuditCodeWithoutCriteriaRefusesTheCriteriaOfAnotherEventOnEdit()
		{
			// "Other event" belongs to family Inventory but to object Part and event Other, so it
			// is not an audit criterion.
			Sql("INSERT INTO INVENTORY.AUDITDEF (AUDITKEY, STKAREAKEY, AUDITCODE) VALUES (2, 2, 'S1');"
				+ "INSERT INTO CORE.EVTHANDLER (HANDLERKEY, FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES (2, 'Inventory', 'Part', 'Other', 'Other event');");
			string output = View(2, "grid gdAudits update 2 \"gcAuditCriteria=Other event\"");
			Assert.Contains("validation StockAreaViewer_AuditCodes_gdAudits!gcAuditCriteria: The audit criteria is not valid.", output);
			// S1 reloads without a criterion.
			Assert.Contains("- 2 | S1 |  |  | 1", Reload(2));
		}

		[Fact]
		public void NextAndPreviousLoadTheNeighbouringStockArea()
		{
			// The right covers Main only, so Spare's edit button is hidden.
			Environment.SetEnvironmentVariable(Rights, "Inventory Control/Stock Area/Main");
			// Next from Main loads Spare (key 3), and a second next finds no further stock area.
			string output = View(2, "call InfoNextButtonClicked", "show", "call InfoNextButtonClicked");

			Assert.Contains("button btnEdit hidden", output);
			Assert.Contains("EBStockArea = Spare", output);
			Assert.Contains("StockAreaViewer_Information_DDBCostingMethod = LIFO", output);
			Assert.Contains("StockAreaViewer_Information_AssetControl1_ddl = Truck", output);
			Assert.DoesNotContain("B2", output);
			Assert.Contains("no further record", output);
			// Previous from Spare returns to Main, with its edit button and B2 back.
			output = Run("call InfoPreviousButtonClicked", "show");
			Assert.Contains("button btnEdit visible", output);
			Assert.Contains("EBStockArea = Main", output);
			Assert.Contains("- 4 | B2 | Bin", output);
		}

		[Fact]
		public void SupplyingStockAreaIsPickedFromThePopupAndOpensItsOwnViewer()
		{
			// The typed Sp is passed to the stock area popup together with True, as the window
			// line shows; returning Spare fills the supplying stock area before the update.
			string output = View(2, "set ebSupplyingStockArea Sp", "call OnStockAreaPopup", "show", "return Spare", "call UpdateStockArea");

			Assert.Contains("window: Welririx.Inventory.Setup.StockAreaPopupApplet True, Sp", output);
			Assert.Contains("record updated", output);
			Assert.Contains("StockAreaViewer_Information_ebSupplyingStockArea = Spare", Reload(2));
			// OnOpenSupplyStockArea opens a second viewer on Spare, and closing it shows Main
			// again.
			output = Run("call OnOpenSupplyStockArea", "show");
			Assert.Contains("window opened: /StockAreaSetup/StockAreaViewer.aspx", output);
			Assert.Contains("EBStockArea = Spare (required) (disabled)", output);
			Assert.Contains("EBStockArea = Main", Run("close", "show"));
		}

		[Fact]
		public void LotAndSerialOpensTheOtherModulesWindowForTheStockInformation()
		{
			// B2 holds P1, which has LOTTRACK 1, so its window shows the lot tracking label and a
			// Lot and Serial button. The button opens the part catalog's lot and serial applet for
			// stock information 2.
			string output = View(2, "grid gdStockLocation update 4", "show", "call OnOpenSerialAndLot", "cancel");

			Assert.Contains("lblSerialPart: This part is tracked by lot or serial number." + Environment.NewLine + "  [Lot and Serial] -> OnOpenSerialAndLot", output);
			Assert.Contains("window opened: Welririx.Inventory.PartCatalogApplet.PartLotSerialApplet 2", output);
			// A1 has no stock information and shows no Lot and Serial button.
			Assert.DoesNotContain("Lot and Serial", Run("close", "grid gdStockLocation update 3", "show"));
		}
	}
}
