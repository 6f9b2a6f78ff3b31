// Stand-in of the Welririx platform: the stock area component (INVENTORY.STKAREA) and the collection the search lists.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory.AuditDefinition;
using Welririx.Inventory.StockInformation;
using Welririx.Inventory.StockLocation;
using Welririx.Resources;
using Welririx.Resources.Employee;

namespace Welririx.Inventory.StockArea
{
	public class StockAreaComponent : Component, IStockArea
	{
		IEmployee administrator;
		IStockArea supplying;
		int supplyingKey;
		StockLocationCollection locations;
		StockInformationCollection partsWithoutLocation;
		AuditDefinitionCollection audits;

		public int StockAreaKey { get; set; }
		public string StockArea { get; set; }
		public string Description { get; set; }
		public string CostingMethod { get; set; }
		public bool LocationsRequired { get; set; }
		public bool AreMultiplesPerLocationAllowed { get; set; }
		public Asset Asset { get; set; }
		public IAssetType AssetType { get; set; }

		public StockAreaComponent()
		{
			Clear();
		}

		public IEmployee StockAreaAdministrator
		{
			get { return administrator ?? (administrator = (IEmployee)ServerApplication.NewComponent("Welririx.Resources.Employee", this, CurrentUser)); }
			set { administrator = value; }
		}

		/// <summary>Loaded on first use from the stored key.</summary>
		public IStockArea SupplyingStockArea
		{
			get
			{
				if (supplying == null)
				{
					supplying = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", this, CurrentUser);
					if (supplyingKey > 1)
					{
						supplying.StockAreaKey = supplyingKey;
						supplying.LoadByKey();
					}
				}
				return supplying;
			}
			set { supplying = value; }
		}

		/// <summary>The stock area's locations (without the blank location " "), loaded on first use.</summary>
		public IStockLocationCollection StockLocations
		{
			get
			{
				if (locations == null)
				{
					locations = new StockLocationCollection { CurrentUser = CurrentUser, StockArea = StockAreaKey, Owner = this };
					if (StockAreaKey > 1) locations.Load();
				}
				return locations;
			}
		}

		/// <summary>The parts without a location (at location key 1 or the blank location " "), loaded on first use.</summary>
		public IStockInformationCollection StockAreaStockInformation
		{
			get
			{
				if (partsWithoutLocation == null)
				{
					partsWithoutLocation = new StockInformationCollection { CurrentUser = CurrentUser, StockArea = StockAreaKey, OwnerArea = this };
					if (StockAreaKey > 1) partsWithoutLocation.LoadWithoutLocation();
				}
				return partsWithoutLocation;
			}
		}

		public ComponentCollection Audits
		{
			get
			{
				if (audits == null)
				{
					audits = new AuditDefinitionCollection { CurrentUser = CurrentUser, StockArea = StockAreaKey };
					if (StockAreaKey > 1) audits.Load();
				}
				return audits;
			}
		}

		public bool IsStockInformationUnique(IStockInformation stockInformation)
		{
			foreach (IStockInformation member in StockAreaStockInformation)
			{
				if (member != stockInformation && member.IsDeleted == 0 && Db.SamePart(member.Part, stockInformation.Part))
					return false;
			}
			return true;
		}

		public override Result Clear()
		{
			StockAreaKey = 0;
			StockArea = "";
			Description = "";
			CostingMethod = "";
			LocationsRequired = false;
			AreMultiplesPerLocationAllowed = false;
			Asset = new Asset();
			AssetType = new AssetTypeValue();
			IsDeleted = 0;
			administrator = null;
			supplying = null;
			supplyingKey = 0;
			locations = null;
			partsWithoutLocation = null;
			audits = null;
			return Result.Success;
		}

		/// <summary>By key when there is one, else by name.</summary>
		public override Result Load()
		{
			return StockAreaKey > 0 ? LoadByKey() : LoadByID();
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.STKAREA WHERE STKAREAKEY = @KEY", Fill, "@KEY", StockAreaKey);
		}

		public override Result LoadByID()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.STKAREA WHERE STKAREA = @NAME AND DELETED = @DELETED AND STKAREAKEY > 1 ORDER BY STKAREAKEY",
				Fill, "@NAME", (StockArea ?? "").Trim(), "@DELETED", IsDeleted);
		}

		internal void Fill(DataRow row)
		{
			locations = null;
			partsWithoutLocation = null;
			audits = null;
			StockAreaKey = Db.Int(row, "STKAREAKEY");
			StockArea = Db.Str(row, "STKAREA");
			Description = Db.Str(row, "STKDESC");
			CostingMethod = Db.Str(row, "COSTMETHOD");
			LocationsRequired = Db.Flag(row, "LOCREQ");
			AreMultiplesPerLocationAllowed = Db.Flag(row, "MULTIPLES");
			Asset = new Asset { AssetKey = Db.Int(row, "ASSETKEY"), UnitID = Db.Str(row, "UNITID") };
			AssetType = new AssetTypeValue { AssetType = Db.Str(row, "ASSETTYPE") };
			AddedBy = Db.Str(row, "ADDEDBY");
			AddedDateTime = Db.Date(row, "ADDEDDT");
			IsDeleted = Db.Int(row, "DELETED");
			supplyingKey = Db.Int(row, "SUPPLYKEY");
			supplying = null;
			StockAreaAdministrator.Clear();
			StockAreaAdministrator.EmployeeKey = Db.Int(row, "ADMINKEY");
			if (StockAreaAdministrator.EmployeeKey > 1) StockAreaAdministrator.LoadByKey();
		}

		/// <summary>Checks the name and resolves the administrator and the supplying stock area to their keys.</summary>
		Result Check(int ownKey, out int adminKey, out int supplyKey)
		{
			adminKey = 1;
			supplyKey = 1;
			if ((StockArea ?? "").Trim().Length == 0) return Result.Failure(6010, "A stock area name is required.");
			DataTable table;
			Result result = Db.Query(this, "SELECT COUNT(*) AS N FROM INVENTORY.STKAREA WHERE STKAREA = @NAME AND DELETED = 0 AND STKAREAKEY != @KEY",
				out table, "@NAME", StockArea.Trim(), "@KEY", ownKey);
			if (result.HasFailed) return result;
			if (Db.Int(table.Rows[0], "N") > 0) return Result.Failure(6011, "Stock area '" + StockArea.Trim() + "' already exists.");
			result = ((EmployeeComponent)StockAreaAdministrator).Resolve(out adminKey);
			if (result.HasFailed) return result;
			if (supplying != null && supplying.StockArea.Trim().Length > 0)
			{
				supplying.IsDeleted = 0;
				result = supplying.LoadByID();
				if (result.HasFailed) return result;
				if (result.IsNoDataFound) return Result.Failure(6013, "Supplying stock area '" + supplying.StockArea.Trim() + "' does not exist.");
				supplyKey = supplying.StockAreaKey;
			}
			else if (supplying == null)
			{
				supplyKey = Db.Key(supplyingKey);
			}
			return Result.Success;
		}

		object[] Values(int adminKey, int supplyKey)
		{
			return new object[] { "@NAME", StockArea.Trim(), "@DESC", Description ?? "", "@COST", CostingMethod ?? "", "@LOCREQ", LocationsRequired ? 1 : 0,
				"@MULT", AreMultiplesPerLocationAllowed ? 1 : 0, "@ADMIN", adminKey, "@SUPPLY", supplyKey, "@ASSET", Db.Key(Asset.AssetKey),
				"@UNIT", Asset.UnitID ?? "", "@ATYPE", AssetType.AssetType ?? "", "@BY", AddedBy ?? "", "@AT", Db.When(AddedDateTime), "@KEY", StockAreaKey };
		}

		/// <summary>Inserts the stock area; with ProcessCollectionsRecursively also its audits, locations (with their stock information) and parts without a location.</summary>
		public override Result Add()
		{
			int adminKey, supplyKey;
			Result result = Check(0, out adminKey, out supplyKey);
			if (result.HasFailed) return result;
			long id;
			result = Db.Exec(this, "INSERT INTO INVENTORY.STKAREA (STKAREA, STKDESC, COSTMETHOD, LOCREQ, MULTIPLES, ADMINKEY, SUPPLYKEY, ASSETKEY, UNITID, ASSETTYPE, ADDEDBY, ADDEDDT, DELETED)"
				+ " VALUES (@NAME, @DESC, @COST, @LOCREQ, @MULT, @ADMIN, @SUPPLY, @ASSET, @UNIT, @ATYPE, @BY, @AT, 0)", out id, Values(adminKey, supplyKey));
			if (result.HasFailed) return result;
			int before = StockAreaKey;
			Provider.OnRollBack(() => StockAreaKey = before);
			StockAreaKey = (int)id;
			supplyingKey = supplyKey;
			return ProcessCollectionsRecursively ? result + SaveMembers() : result;
		}

		/// <summary>Updates the stock area; with ProcessCollectionsRecursively also saves (updates or inserts) the members of its loaded collections.</summary>
		public override Result Update()
		{
			int adminKey, supplyKey;
			Result result = Check(StockAreaKey, out adminKey, out supplyKey);
			if (result.HasFailed) return result;
			result = Db.Exec(this, "UPDATE INVENTORY.STKAREA SET STKAREA = @NAME, STKDESC = @DESC, COSTMETHOD = @COST, LOCREQ = @LOCREQ, MULTIPLES = @MULT, ADMINKEY = @ADMIN,"
				+ " SUPPLYKEY = @SUPPLY, ASSETKEY = @ASSET, UNITID = @UNIT, ASSETTYPE = @ATYPE WHERE STKAREAKEY = @KEY", Values(adminKey, supplyKey));
			if (result.HasFailed) return result;
			supplyingKey = supplyKey;
			return ProcessCollectionsRecursively ? result + SaveMembers() : result;
		}

		Result SaveMembers()
		{
			Result result = Result.Success;
			if (audits != null)
			{
				audits.StockArea = StockAreaKey;
				foreach (IAuditDefinition removed in audits.Removed)
				{
					result += removed.AuditDefinitionKey > 1 ? removed.Delete() : Result.Success;
					if (result.HasFailed) return result;
				}
				foreach (IAuditDefinition audit in audits)
				{
					audit.StockArea.StockAreaKey = StockAreaKey;
					result += audit.AuditDefinitionKey > 1 ? audit.Update() : audit.Add();
					if (result.HasFailed) return result;
				}
			}
			if (locations != null)
			{
				locations.StockArea = StockAreaKey;
				foreach (IStockLocation location in locations)
				{
					location.StockArea.StockAreaKey = StockAreaKey;
					location.ProcessCollectionsRecursively = true;
					result += location.StockLocationKey > 1 ? location.Update() : location.Add();
					if (result.HasFailed) return result;
				}
			}
			if (partsWithoutLocation != null)
			{
				partsWithoutLocation.StockArea = StockAreaKey;
				foreach (IStockInformation info in partsWithoutLocation)
				{
					info.StockArea.StockAreaKey = StockAreaKey;
					info.PrimaryLocation = false;
					result += info.StockInformationKey > 1 ? info.Update() : info.Add();
					if (result.HasFailed) return result;
				}
			}
			return result;
		}

		/// <summary>Marks the stock area deleted, with its locations, stock information and audits.</summary>
		public override Result Delete()
		{
			Result result = Result.Success;
			foreach (string table in new[] { "STKAREA", "PRTLOC", "PRTSTK", "AUDITDEF" })
			{
				result += Db.Exec(this, "UPDATE INVENTORY." + table + " SET DELETED = 1 WHERE STKAREAKEY = @KEY", "@KEY", StockAreaKey);
				if (result.HasFailed) return result;
			}
			IsDeleted = 1;
			return result;
		}
	}

	/// <summary>Stock areas found by operatives on "StockArea.*" paths (the search's list).</summary>
	public class StockAreaCollection : ComponentCollection
	{
		static readonly Dictionary<string, string> columns = new Dictionary<string, string>
		{
			{ "StockArea.StockAreaKey", "STKAREAKEY" }, { "StockArea.StockArea", "STKAREA" }, { "StockArea.Description", "STKDESC" },
			{ "StockArea.CostingMethod", "COSTMETHOD" }, { "StockArea.IsDeleted", "DELETED" }, { "StockArea.LocationsRequired", "LOCREQ" },
			{ "StockArea.AreMultiplesPerLocationAllowed", "MULTIPLES" }, { "StockArea.Asset.UnitID", "UNITID" }, { "StockArea.AssetType.AssetType", "ASSETTYPE" },
		};

		protected override IComponent CreateChild() { return new StockAreaComponent { CurrentUser = CurrentUser }; }

		protected override int KeyOf(IComponent child) { return ((IStockArea)child).StockAreaKey; }

		public override Result Load(DBOperativeCollection operatives)
		{
			Items.Clear();
			List<object> parameters = new List<object>();
			string where;
			Result result = Db.Where(operatives, columns, parameters, out where);
			if (result.HasFailed) return result;
			DataTable table;
			result = Db.Query(this, "SELECT * FROM INVENTORY.STKAREA WHERE STKAREAKEY > 1" + where + " ORDER BY STKAREA", out table, parameters.ToArray());
			foreach (DataRow row in table.Rows)
			{
				StockAreaComponent area = (StockAreaComponent)CreateChild();
				area.Fill(row);
				Items.Add(area);
			}
			return result;
		}
	}
}
