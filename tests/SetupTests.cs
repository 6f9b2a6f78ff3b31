/*
 * Drives the stock area creation job through the host as text gestures (open, set, grid, call,
 * return, cancel, show, close) and checks the text output that Run returns. Every test starts from
 * the catalog parts inserted by the constructor and fills the setup form, often through its child
 * windows for locations, parts, stock information, confirmations and popups. It then saves and
 * opens the viewer to see what was stored. Gestures act on whatever window the previous gesture
 * left open, within one Run call and across calls, so a test's steps only make sense in their
 * order.
 */
using Xunit;

namespace Welririx.Tests
{
	/// <summary>The setup jobs (StockAreaSetupApplet, StockAreaSetup.aspx and its windows) through the host.</summary>
	public class SetupTests : HostTest
	{
		/// <summary>
		/// These two rows are the part catalog the tests rely on. XX is never inserted, so it
		/// stands for an unknown part, and P1 is only typed as a popup search start.
		/// </summary>
		const string Parts = "INSERT INTO INVENTORY.PRTCAT (PRTNO, PRTDESC, COSTMETHOD) VALUES ('P100', 'Bolt', 'FIFO'), ('P200', 'Nut', 'LIFO');";

		public SetupTests(HostFixture host) : base(host)
		{
			// xUnit creates a new instance of the class for every test, so this insert runs before
			// each test.
			Sql(Parts);
		}

		/// <summary>Adds a location with one part through the Location Stock Information window.</summary>
		string AddLocation(string name, string part)
		{
			// The quantity per unit of issue is set because a location save without it is refused,
			// as the location window test shows. The save closes the window and adds the row to
			// gdStockLocation. A location given part XX is refused later, by SaveStockArea.
			// Callers ignore the returned output.
			return Run("call OpenLocationStockInformationWin", "set ebLocationName " + name, "set ebPartNumber " + part,
				"set ebQtyperUnitofIssue 1", "call SaveLocationStockInformation");
		}

		[Fact]
		public void OpenForm_ListsTheCostingMethodsOfTheConfigWithItsDefault()
		{
			// The costing list starts with AVERAGE selected before anything is set, and the
			// brackets list each display text with its value.
			string output = Run("open StockAreaSetupApplet", "show");
			Assert.Contains("window opened: /StockAreaSetup/StockAreaSetup.aspx", output);
			Assert.Contains("tab title: Create Stock Area", output);
			Assert.Contains("DDBCostingMethod = AVERAGE [Average=AVERAGE, FIFO=FIFO, LIFO=LIFO]", output);
		}

		[Fact]
		public void CreateStockArea_SavesAndShowsTheSuccessPage_TheViewerShowsIt()
		{
			// Nothing is saved yet: the grid row is only added to the form's gdStockLocation with
			// its name, description, size and unit columns.
			Run("open StockAreaSetupApplet", "set EBStockArea Main", "set EBDescription \"Main store\"", "set DDBCostingMethod FIFO",
				"grid gdStockLocation add gcLocationName=A1 gcLocationDescription=Shelf gcSize=2 gcUnitOfMeasure=EA");
			// Save and show go in one Run, so the output holds the success page as it stands right
			// after the save.
			string output = Run("call SaveStockArea", "show");
			Assert.Contains("page: /StockAreaSetup/PostAddStockArea.aspx?Msg=", output);
			// After the save the name box is disabled on the success page.
			Assert.Contains("EBStockArea = Main (disabled)", output);
			Assert.Contains("lbMessage:  was successfully created. To create another Stock Area, press the New Stock Area button.", output);

			// OpenInfoviewer opens the viewer on the area just saved; the description, costing
			// method and location row show that the form values reached storage.
			output = Run("call OpenInfoviewer", "show");
			Assert.Contains("window opened: /StockAreaSetup/StockAreaViewer.aspx", output);
			Assert.Contains("EBDescription = Main store", output);
			Assert.Contains("DDBCostingMethod = FIFO", output);
			Assert.Contains("| A1 | Shelf | 2 | EA |", output);
		}

		[Fact]
		public void SaveStockArea_RefusesASlashAnEmptyAndATakenName_ThenSavesOnceRenamed()
		{
			// Storing Old beforehand makes that name taken for the third refusal.
			Sql("INSERT INTO INVENTORY.STKAREA (STKAREA) VALUES ('Old');");
			// The location row is added first, so every refused save below carries a location that
			// must not end up stored twice.
			Run("open StockAreaSetupApplet", "grid gdStockLocation add gcLocationName=A1 gcLocationDescription=Shelf gcSize=1 gcUnitOfMeasure=EA");
			// Each Run sets one bad name and saves; the refusals are checked in turn: a slash, an
			// empty name, then a name already stored.
			Assert.Contains("validation EBStockArea: The stock area name cannot contain a '/'.", Run("set EBStockArea A/B", "call SaveStockArea"));
			Assert.Contains("validation EBStockArea: Stock Area is required.", Run("set EBStockArea \"\"", "call SaveStockArea"));
			string output = Run("set EBStockArea Old", "call SaveStockArea");
			Assert.Contains("validation EBStockArea: A stock area with this name already exists.", output);
			// The taken name gives no success page, so the form is still the setup page for the
			// rename below.
			Assert.DoesNotContain("PostAddStockArea", output);

			// The rolled back attempt leaves the form whole: the renamed stock area saves its location once.
			Assert.Contains("PostAddStockArea.aspx", Run("set EBStockArea New", "call SaveStockArea"));
			output = Run("call OpenInfoviewer", "show");
			Assert.Contains("EBStockArea = New", output);
			// The pipes are escaped because '|' means alternation in a regex; Assert.Single needs
			// exactly one match of the A1 row in the viewer output.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"\| A1 \| Shelf \|"));
		}

		[Fact]
		public void SaveRepeatedAfterARefusedSave_InsertsTheLocationsAndTheirParts()
		{
			// South is set once, and both AddLocation calls and both saves below work on that same
			// form.
			Run("open StockAreaSetupApplet", "set EBStockArea South");
			AddLocation("S1", "P100");
			AddLocation("S2", "XX");
			// S2's unknown part refuses the whole save, and the error names the part.
			Assert.Contains("error: Part 'XX' is not in the part catalog.", Run("call SaveStockArea"));
			// grid update reopens the location window for S2; only the part number changes before
			// that window is saved again.
			Run("grid gdStockLocation update S2", "set ebPartNumber P200", "call SaveLocationStockInformation");
			Assert.Contains("PostAddStockArea.aspx", Run("call SaveStockArea"));

			string output = Run("call OpenInfoviewer", "show");
			// In the viewer row, the column before the part number counts the location's parts,
			// one each here; both locations show up with their parts after the second save.
			Assert.Contains("| S1 |  | 0 |  | 1 | P100 | Yes", output);
			Assert.Contains("| S2 |  | 0 |  | 1 | P200 | Yes", output);
		}

		[Fact]
		public void SaveAgainAfterBack_IsRefusedAsATakenName()
		{
			// Size and unit are left out, and the save still succeeds.
			Run("open StockAreaSetupApplet", "set EBStockArea West", "grid gdStockLocation add gcLocationName=W1 gcLocationDescription=Shelf");
			Assert.Contains("PostAddStockArea.aspx", Run("call SaveStockArea"));
			// GetPreviousPage goes back to the setup form with West still filled in, so the second
			// save meets the area stored by the first.
			string output = Run("call GetPreviousPage", "call SaveStockArea");
			Assert.Contains("validation EBStockArea: A stock area with this name already exists.", output);
			Assert.DoesNotContain("PostAddStockArea", output);
		}

		[Fact]
		public void Locations_AddAndEditThroughTheLocationWindow()
		{
			// A new location opens with Delete Stock Information disabled.
			string output = Run("open StockAreaSetupApplet", "set EBStockArea Main", "call OpenLocationStockInformationWin", "show");
			Assert.Contains("window opened: /StockAreaSetup/LocationStockInformation.aspx (Location Stock Information)", output);
			Assert.Contains("[Delete Stock Information] -> OnDeleteStockInformation (disabled)", output);

			// Location, description and part are filled, but the quantity per unit of issue is
			// not, so the save is refused on that field.
			output = Run("set ebLocationName B1", "set ebLocationDescription Bin", "set ebPartNumber P100", "call SaveLocationStockInformation");
			Assert.Contains("validation ebQtyperUnitofIssue: Specify the Units of Issue.", output);
			// Automatic requisition needs an administrator, and none was set on this form, so the
			// save is refused with a message box.
			output = Run("set ebQtyperUnitofIssue 1", "set cbAutomaticRequisition true", "call SaveLocationStockInformation");
			Assert.Contains("message box: A stock area administrator is required when a part is requisitioned automatically.", output);
			// With requisition off the save goes through, the window closes and gdStockLocation
			// lists B1.
			output = Run("set cbAutomaticRequisition false", "call SaveLocationStockInformation", "show");
			Assert.Contains("window closed: /StockAreaSetup/LocationStockInformation.aspx", output);
			Assert.Contains("- B1 | Bin | 0 |", output);

			// Reopening B1 shows the part as required and the primary location ticked and
			// disabled. The regex needs a line break right after the handler name, so the delete
			// button has lost its "(disabled)" suffix.
			output = Run("grid gdStockLocation update B1", "show");
			Assert.Contains("ebPartNumber = P100 (required)", output);
			Assert.Contains("cbPrimaryLocation = True (disabled)", output);
			Assert.Matches(@"\[Delete Stock Information\] -> OnDeleteStockInformation\r?\n", output);

			// Saving the edit replaces the row: the new description shows and the old one is gone.
			output = Run("set ebLocationDescription \"Big bin\"", "call SaveLocationStockInformation", "show");
			Assert.Contains("- B1 | Big bin | 0 |", output);
			Assert.DoesNotContain("- B1 | Bin |", output);
			// A fresh location window starts with an empty name, which the save refuses.
			Assert.Contains("validation ebLocationName: Location is required.", Run("call OpenLocationStockInformationWin", "call SaveLocationStockInformation"));

			// close drops that unsaved window before the area is saved, so only B1 reaches the
			// viewer.
			output = Run("close", "call SaveStockArea", "call OpenInfoviewer", "show");
			Assert.Contains("| B1 | Big bin | 0 |  | 1 | P100 | Yes", output);
		}

		[Fact]
		public void Locations_DeleteTheStockInformationAfterConfirmAndDeleteARow()
		{
			Run("open StockAreaSetupApplet", "set EBStockArea Main");
			// B1 and B2 both hold P100, so the primary location moves when B1 loses its stock
			// information.
			AddLocation("B1", "P100");
			AddLocation("B2", "P100");
			// Deleting stock information first asks for confirmation in its own window.
			string output = Run("grid gdStockLocation update B1", "call OnDeleteStockInformation", "show");
			Assert.Contains("window opened: /StockAreaSetup/StockInformationDeleteConfirm.aspx (Stock Information Delete Confirm)", output);
			// Cancel returns to the location page with the part still there.
			output = Run("call OnDeleteConfirmCancel", "show");
			Assert.Contains("page: LocationStockInformation.aspx", output);
			Assert.Contains("ebPartNumber = P100", output);

			// After OK both the confirm window and the location window close, and the message
			// names B2 as P100's new primary location.
			output = Run("call OnDeleteStockInformation", "call OnDeleteConfirmOK");
			Assert.Contains("window closed: /StockAreaSetup/StockInformationDeleteConfirm.aspx", output);
			Assert.Contains("window closed: /StockAreaSetup/LocationStockInformation.aspx", output);
			Assert.Contains("message box: Location 'B2' is now the primary location of part 'P100'.", output);
			// B1 is reopened to show that its part number is now empty, then closed again so that
			// the next AddLocation starts from the setup form.
			Assert.Matches(@"ebPartNumber =  \[search\] -> OpenPartPopup\r?\n", Run("grid gdStockLocation update B1", "show", "close"));

			// Deleting a row: the location goes; B2 keeps P100.
			AddLocation("B3", "P200");
			// Deleting a grid row removes it from the form at once; nothing is stored until
			// SaveStockArea below.
			output = Run("grid gdStockLocation delete B1", "show");
			Assert.DoesNotContain("- B1 |", output);
			Assert.Contains("- B2 |", output);
			// B3 is added and deleted before the save, so the viewer shows neither B1 nor B3, and
			// B2 still holds P100.
			output = Run("grid gdStockLocation delete B3", "call SaveStockArea", "call OpenInfoviewer", "show");
			Assert.Contains("| B2 |  | 0 |  | 1 | P100 | Yes", output);
			Assert.DoesNotContain("| B3 |", output);
		}

		[Fact]
		public void Locations_AnEditRefusedForATakenNameKeepsTheLocation()
		{
			Run("open StockAreaSetupApplet", "set EBStockArea Main");
			AddLocation("B1", "P100");
			AddLocation("B2", "P200");
			// Renaming B1 to the name of B2 is refused, and B1 stays in the grid.
			string output = Run("grid gdStockLocation update B1", "set ebLocationName B2", "call SaveLocationStockInformation", "show");
			Assert.Contains("error: Location 'B2' already exists in the stock area.", output);
			Assert.Contains("- B1 |", output);

			// With multiples allowed, the same edit goes through the multiple-part window and its
			// save and is refused the same way.
			output = Run("set CBAreMultiplesPerLocationAllowed true", "grid gdStockLocation update B1", "set ebLocationName B2",
				"call SaveLocationMultiPartStockInformation", "show");
			Assert.Contains("error: Location 'B2' already exists in the stock area.", output);
			Assert.Contains("- B1 |", output);
			// B1 keeps its part and its primary flag after the area is saved.
			Assert.Contains("| B1 |  | 0 |  | 1 | P100 | Yes", Run("call SaveStockArea", "call OpenInfoviewer", "show"));
		}

		[Fact]
		public void Locations_MultiplePartsWindowAddsEditsAndDeletesParts()
		{
			// Multiples are switched on before the first location, so the location window opens as
			// the multiple-part window.
			Run("open StockAreaSetupApplet", "set EBStockArea Main", "set CBAreMultiplesPerLocationAllowed true");
			// Adding to gdPartStockInformation inside that window opens a Stock Information window
			// on top of it.
			string output = Run("call OpenLocationStockInformationWin", "set ebLocationName M1", "grid gdPartStockInformation add");
			Assert.Contains("window opened: /StockAreaSetup/LocationMultipleStockInformation.aspx", output);
			Assert.Contains("window opened: /StockAreaSetup/StockInformation.aspx (Stock Information)", output);
			// Each part is saved in its own Stock Information window and listed with its catalog
			// description.
			output = Run("set ebPartNumber P100", "call SavePartStockInformation",
				"grid gdPartStockInformation add", "set ebPartNumber P200", "call SavePartStockInformation", "show");
			Assert.Contains("- P100 | Bolt |", output);
			Assert.Contains("- P200 | Nut |", output);
			// Saving the location closes the multiple-part window and lists M1 on the setup form.
			output = Run("call SaveLocationMultiPartStockInformation", "show");
			Assert.Contains("window closed: /StockAreaSetup/LocationMultipleStockInformation.aspx", output);
			Assert.Contains("- M1 |", output);

			// A location holds two parts: multiples cannot be switched off.
			output = Run("set CBAreMultiplesPerLocationAllowed false", "show");
			Assert.Contains("message box: A location holds more than one part, so multiple parts per location must stay allowed.", output);
			Assert.Contains("CBAreMultiplesPerLocationAllowed = True", output);

			// P100 is deleted from M1's parts and the location is saved; reopening M1 shows only
			// P200.
			output = Run("grid gdStockLocation update M1", "grid gdPartStockInformation delete P100", "call SaveLocationMultiPartStockInformation",
				"grid gdStockLocation update M1", "show");
			Assert.Contains("page: LocationMultipleStockInformation.aspx", output);
			Assert.Contains("- P200 | Nut |", output);
			Assert.DoesNotContain("- P100 |", output);
		}

		[Fact]
		public void PartsWithoutLocation_AddRefusesInvalidAndDuplicatePart_EditAndDelete()
		{
			// This gdPartStockInformation is the setup form's own grid, for parts stored in the
			// area without a location.
			Run("open StockAreaSetupApplet", "set EBStockArea Main", "grid gdPartStockInformation add");
			// XX is not in the catalog, so it is refused on the part number field.
			Assert.Contains("validation ebPartNumber: The part number is not valid.", Run("set ebPartNumber XX", "call SavePartStockInformation"));
			string output = Run("set ebPartNumber P100", "set ebReorderLevel 5", "call SavePartStockInformation", "show");
			Assert.Contains("window closed: /StockAreaSetup/StockInformation.aspx", output);
			Assert.Contains("- P100 | Bolt |", output);
			// P100 is already on the form, so a second P100 is refused with a message box.
			output = Run("grid gdPartStockInformation add", "set ebPartNumber P100", "call SavePartStockInformation");
			Assert.Contains("message box: This part has already been added to the stock area.", output);

			output = Run("grid gdPartStockInformation update P100", "show");
			Assert.Contains("ebReorderLevel = 5", output);
			// Changing the part number while editing replaces P100's row with P200 and keeps the
			// edited reorder level.
			output = Run("set ebPartNumber P200", "set ebReorderLevel 7", "call SavePartStockInformation", "show");
			Assert.Contains("- P200 | Nut |", output);
			Assert.DoesNotContain("- P100 |", output);
			Assert.Contains("ebReorderLevel = 7", Run("grid gdPartStockInformation update P200", "show", "close"));

			// P100 is added again, so after P200 is deleted only P100 is left to save.
			Run("grid gdPartStockInformation add", "set ebPartNumber P100", "call SavePartStockInformation");
			output = Run("grid gdPartStockInformation delete P200", "show");
			Assert.DoesNotContain("- P200 |", output);
			output = Run("call SaveStockArea", "call OpenInfoviewer", "show");
			Assert.Contains("- P100 | Bolt |", output);
			Assert.DoesNotContain("- P200 |", output);
		}

		[Fact]
		public void AuditCodes_RefuseADuplicateCodeAndAnInvalidCriteria()
		{
			// This handler row (family Inventory, object StockInformation, event AuditAddCriteria)
			// makes "High value" an accepted criterion.
			Sql("INSERT INTO CORE.EVTHANDLER (FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES ('Inventory', 'StockInformation', 'AuditAddCriteria', 'High value');");
			Run("open StockAreaSetupApplet", "set EBStockArea Main", "grid gdAudits add gcAuditCode=A1 gcAuditDescription=First");
			Assert.Contains("validation gdAudits!gcAuditCode: This audit code has already been added.", Run("grid gdAudits add gcAuditCode=A1"));
			// Nope matches no handler, so it is refused both on a new row and when updating A1; A2
			// is never added.
			Assert.Contains("validation gdAudits!gcAuditCriteria: The audit criteria is not valid.", Run("grid gdAudits add gcAuditCode=A2 gcAuditCriteria=Nope"));
			Assert.Contains("validation gdAudits!gcAuditCriteria: The audit criteria is not valid.", Run("grid gdAudits update A1 gcAuditCriteria=Nope"));
			// The setup grid puts a number before the criterion, while the viewer shows it after,
			// as the viewer assertions below show.
			string output = Run("grid gdAudits add gcAuditCode=A3 gcAuditCriteria=\"High value\"", "grid gdAudits update A1 gcAuditDescription=Changed", "show");
			Assert.Contains("| A3 |  | 2 | High value", output);
			Assert.Contains("| A1 | Changed | 1 |", output);
			Assert.DoesNotContain("A2", output);

			output = Run("call SaveStockArea", "call OpenInfoviewer", "show");
			Assert.Contains("| A1 | Changed |  | 1", output);
			Assert.Contains("| A3 |  | High value | 2", output);
		}

		[Fact]
		public void FormRules_LocationsRequiredHidesPartsWithoutLocation_ClearForm_BackAndRestart()
		{
			// Requiring locations marks gdPartStockInformation "(no add)" and refuses new rows
			// outright.
			string output = Run("open StockAreaSetupApplet", "set CBLocationsRequired true", "show");
			Assert.Contains("grid gdPartStockInformation: gcAssociatedPart | gcPartDescription | gcStockLocKey (no add)", output);
			Assert.Contains("error: grid gdPartStockInformation takes no new rows", Run("grid gdPartStockInformation add"));
			// Once a part without a location is on the form, locations cannot be required: the box
			// falls back to False and the grid takes rows again.
			Run("set CBLocationsRequired false", "grid gdPartStockInformation add", "set ebPartNumber P100", "call SavePartStockInformation");
			output = Run("set CBLocationsRequired true", "show");
			Assert.Contains("message box: Locations cannot be required while parts without a location are stored in this stock area.", output);
			Assert.Contains("CBLocationsRequired = False", output);
			Assert.DoesNotContain("(no add)", output);

			// ClearForm empties the name and the description; the description line ends right
			// after "= ".
			output = Run("set EBStockArea Main", "set EBDescription Store", "call ClearForm", "show");
			Assert.Contains("EBStockArea =  (required)", output);
			Assert.Contains("EBDescription = " + System.Environment.NewLine, output);

			// After a save, GetPreviousPage returns the setup page with the saved name still
			// filled in.
			output = Run("set EBStockArea Main", "call SaveStockArea", "call GetPreviousPage", "show");
			Assert.Contains("page: /StockAreaSetup/StockAreaSetup.aspx", output);
			Assert.Contains("EBStockArea = Main (required)", output);
			// RestartProcess starts a blank setup page: an empty name, AVERAGE costing and no part
			// rows from before.
			output = Run("call RestartProcess", "show");
			Assert.Contains("page: /StockAreaSetup/StockAreaSetup.aspx", output);
			Assert.Contains("EBStockArea =  (required)", output);
			Assert.Contains("DDBCostingMethod = AVERAGE [Average=AVERAGE, FIFO=FIFO, LIFO=LIFO]", output);
			Assert.DoesNotContain("- P100", output);
		}

		[Fact]
		public void Popups_PartAuditCodeAndAuditCriteria()
		{
			// Q1 gives the audit code search one row, and the two AuditAddCriteria handlers give
			// the criteria popup two choices.
			Sql("INSERT INTO INVENTORY.AUDITDEF (AUDITCODE, AUDITDESC) VALUES ('Q1', 'Quarterly');"
				+ "INSERT INTO CORE.EVTHANDLER (FAMILY, OBJECTNAME, EVENTNAME, DISPLAYNAME) VALUES ('Inventory', 'StockInformation', 'AuditAddCriteria', 'High value'), ('Inventory', 'StockInformation', 'AuditAddCriteria', 'Low value');");
			Run("open StockAreaSetupApplet", "set EBStockArea Main", "grid gdPartStockInformation add");
			// The typed P1 is passed to the part popup, and the returned P100 fills the part
			// number and its description.
			string output = Run("set ebPartNumber P1", "call OpenPartPopup", "return P100", "show");
			Assert.Contains("window opened: Welririx.Inventory.Setup.PartPopupApplet P1 ", output);
			Assert.Contains("ebPartNumber = P100 (required)", output);
			Assert.Contains("ebPartDescription = Bolt", output);
			// Cancelling the popup leaves the part number as it was.
			output = Run("call OpenPartPopup from ebPartNumber", "cancel", "show");
			Assert.Contains("ebPartNumber = P100 (required)", output);

			// The audit code search lists Q1 with 2 before it; returning 2 fills ebCode with Q1.
			output = Run("call OpenAuditCodePopup", "show");
			Assert.Contains("window opened: search AuditDefinition", output);
			Assert.Contains("- 2 | Q1 | Quarterly |", output);
			Assert.Contains("ebCode = Q1", Run("return 2", "show"));

			// The stock information window is saved first, so the criteria popup opens from the
			// setup form's audit grid.
			Run("call SavePartStockInformation");
			output = Run("call OnAuditCriteriaFormulaPopup from gdAudits!gcAuditCriteria", "show");
			Assert.Contains("window opened: /StockAreaSetup/AuditCriteriaPopup.aspx (Formula Popup)", output);
			Assert.Contains("- Low value | 3", output);
			// Selecting row 3, listed against Low value, and then OnNavSelect closes the selection
			// applet; the next new audit row takes that criterion.
			output = Run("grid CalcGrid select 3", "call OnNavSelect", "grid gdAudits add gcAuditCode=A1", "show");
			Assert.Contains("applet closed: AuditCriteriaSelectionApplet", output);
			Assert.Contains("| A1 |  | 3 | Low value", output);
		}
	}
}
