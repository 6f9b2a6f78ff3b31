// Stand-in of the Welririx platform: stock information (a part in a location of a stock area, INVENTORY.PRTSTK), its lots (INVENTORY.PRTLOT) and its collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Inventory.StockInformation
{
	/// <summary>A lot's quantity of a stock information.</summary>
	public class LotQuantity : IStockLotInfo, ILotTransaction
	{
		public double Quantity { get; internal set; }
		public double Reserved { get; internal set; }
	}

	public class StockInformationComponent : Component, IStockInformation
	{
		IPartCatalog part;
		IStockLocation location;
		IStockArea stockArea;
		IAuditDefinition audit;
		List<LotQuantity> lots;

		public int StockInformationKey { get; set; }
		public bool PrimaryLocation { get; set; }
		public bool AutoRequisitioned { get; set; }
		public bool CanBeOrdered { get; set; }
		public int BidPeriod { get; set; }
		public int PurchaseOrderLeadTime { get; set; }
		public double ReorderLevelConfidenceFactor { get; set; }
		public double ReorderLevel { get; set; }
		public double ReorderQuantity { get; set; }
		public double MaximumQuantityOnHand { get; set; }
		public double CarryCost { get; set; }
		public double EstimatedYearlyUsage { get; set; }
		public double SeasonalDemandExtraLevel { get; set; }
		public double SeasonalDemandExtraQty { get; set; }
		public string SeasonalDemandFrom { get; set; }
		public string SeasonalDemandTo { get; set; }
		public string CostingMethod { get; set; }
		public double QuantityPerUOI { get; set; }
		public string UnitOfIssue { get; set; }

		public StockInformationComponent()
		{
			Clear();
		}

		public IPartCatalog Part
		{
			get { return part ?? (part = (IPartCatalog)ServerApplication.NewComponent("Welririx.Inventory.PartCatalog", this, CurrentUser)); }
			set { part = value; }
		}

		public IStockLocation StockLocation
		{
			get { return location ?? (location = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", this, CurrentUser)); }
			set { location = value; }
		}

		public IStockArea StockArea
		{
			get { return stockArea ?? (stockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", this, CurrentUser)); }
			set { stockArea = value; }
		}

		public IAuditDefinition AuditDefinition
		{
			get { return audit ?? (audit = (IAuditDefinition)ServerApplication.NewComponent("Welririx.Inventory.AuditDefinition", this, CurrentUser)); }
			set { audit = value; }
		}

		List<LotQuantity> Lots
		{
			get
			{
				if (lots == null)
				{
					lots = new List<LotQuantity>();
					if (StockInformationKey > 1)
					{
						DataTable table;
						Db.Query(this, "SELECT * FROM INVENTORY.PRTLOT WHERE STKKEY = @KEY AND DELETED = 0 AND LOTKEY > 1 ORDER BY LOTKEY", out table, "@KEY", StockInformationKey);
						foreach (DataRow row in table.Rows)
							lots.Add(new LotQuantity { Quantity = Db.Dbl(row, "QTY"), Reserved = Db.Dbl(row, "RESERVED") });
					}
				}
				return lots;
			}
		}

		public IList LotStockInformation { get { return new List<ILotTransaction>(Lots.ConvertAll(l => (ILotTransaction)l)); } }
		public IList LocationLotStockInformation { get { return new List<IStockLotInfo>(Lots.ConvertAll(l => (IStockLotInfo)l)); } }

		public double QuantityOnHand
		{
			get
			{
				double sum = 0;
				foreach (LotQuantity lot in Lots) sum += lot.Quantity;
				return sum;
			}
		}

		public double QuantityReserved
		{
			get
			{
				double sum = 0;
				foreach (LotQuantity lot in Lots) sum += lot.Reserved;
				return sum;
			}
		}

		public double QuantityAvailable { get { return QuantityOnHand - QuantityReserved; } }

		/// <summary>True when a stock field beyond the part (and the costing method and primary flag the form presets) is set.</summary>
		public bool HasInformation()
		{
			return AutoRequisitioned || CanBeOrdered || BidPeriod != 0 || PurchaseOrderLeadTime != 0 || ReorderLevelConfidenceFactor != 0
				|| ReorderLevel != 0 || ReorderQuantity != 0 || MaximumQuantityOnHand != 0 || CarryCost != 0 || EstimatedYearlyUsage != 0
				|| SeasonalDemandExtraLevel != 0 || SeasonalDemandExtraQty != 0 || SeasonalDemandFrom.Trim().Length > 0 || SeasonalDemandTo.Trim().Length > 0
				|| QuantityPerUOI != 0 || UnitOfIssue.Trim().Length > 0 || AuditDefinition.AuditCode.Trim().Length > 0;
		}

		public override Result Clear()
		{
			StockInformationKey = 0;
			PrimaryLocation = false;
			AutoRequisitioned = false;
			CanBeOrdered = false;
			BidPeriod = 0;
			PurchaseOrderLeadTime = 0;
			ReorderLevelConfidenceFactor = 0;
			ReorderLevel = 0;
			ReorderQuantity = 0;
			MaximumQuantityOnHand = 0;
			CarryCost = 0;
			EstimatedYearlyUsage = 0;
			SeasonalDemandExtraLevel = 0;
			SeasonalDemandExtraQty = 0;
			SeasonalDemandFrom = "";
			SeasonalDemandTo = "";
			CostingMethod = "";
			QuantityPerUOI = 0;
			UnitOfIssue = "";
			IsDeleted = 0;
			part = null;
			location = null;
			stockArea = null;
			audit = null;
			lots = null;
			return Result.Success;
		}

		/// <summary>Copies the fields, and the keys of the location, stock area and audit definition.</summary>
		public override Result CopyFrom(IComponent source)
		{
			Result result = base.CopyFrom(source);
			IStockInformation info = source as IStockInformation;
			if (info != null)
			{
				StockLocation.StockLocationKey = info.StockLocation.StockLocationKey;
				StockLocation.LocationName = info.StockLocation.LocationName;
				StockArea.StockAreaKey = info.StockArea.StockAreaKey;
				AuditDefinition.AuditDefinitionKey = info.AuditDefinition.AuditDefinitionKey;
				AuditDefinition.AuditCode = info.AuditDefinition.AuditCode;
				lots = null;
			}
			return result;
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.PRTSTK WHERE STKKEY = @KEY", Fill, "@KEY", StockInformationKey);
		}

		internal void Fill(DataRow row)
		{
			StockInformationKey = Db.Int(row, "STKKEY");
			PrimaryLocation = Db.Flag(row, "PRIMLOC");
			AutoRequisitioned = Db.Flag(row, "AUTOREQ");
			CanBeOrdered = Db.Flag(row, "CANORDER");
			BidPeriod = Db.Int(row, "BIDPERIOD");
			PurchaseOrderLeadTime = Db.Int(row, "POLEADTIME");
			ReorderLevelConfidenceFactor = Db.Dbl(row, "REORDCONF");
			ReorderLevel = Db.Dbl(row, "REORDLVL");
			ReorderQuantity = Db.Dbl(row, "REORDQTY");
			MaximumQuantityOnHand = Db.Dbl(row, "MAXQOH");
			CarryCost = Db.Dbl(row, "CARRYCOST");
			EstimatedYearlyUsage = Db.Dbl(row, "YEARUSAGE");
			SeasonalDemandExtraLevel = Db.Dbl(row, "SEASLVL");
			SeasonalDemandExtraQty = Db.Dbl(row, "SEASQTY");
			SeasonalDemandFrom = Db.Str(row, "SEASFROM");
			SeasonalDemandTo = Db.Str(row, "SEASTO");
			CostingMethod = Db.Str(row, "COSTMETHOD");
			QuantityPerUOI = Db.Dbl(row, "QTYPERUOI");
			UnitOfIssue = Db.Str(row, "UOI");
			AddedBy = Db.Str(row, "ADDEDBY");
			AddedDateTime = Db.Date(row, "ADDEDDT");
			IsDeleted = Db.Int(row, "DELETED");
			lots = null;
			part = null;
			Part.PartKey = Db.Int(row, "PRTKEY");
			Part.LoadByKey();
			location = null;
			StockLocation.StockLocationKey = Db.Int(row, "STKLOCKEY");
			if (StockLocation.StockLocationKey > 1) StockLocation.LoadByKey();
			stockArea = null;
			StockArea.StockAreaKey = Db.Int(row, "STKAREAKEY");
			if (StockArea.StockAreaKey > 1) StockArea.LoadByKey();
			audit = null;
			AuditDefinition.AuditDefinitionKey = Db.Int(row, "AUDITKEY");
			if (AuditDefinition.AuditDefinitionKey > 1) AuditDefinition.LoadByKey();
		}

		/// <summary>Resolves the part number and the audit code to their keys.</summary>
		Result Resolve(out int auditKey)
		{
			auditKey = 1;
			Result result = ((PartCatalog.PartCatalogComponent)Part).Resolve();
			if (result.HasFailed) return result;
			if (AuditDefinition.AuditCode.Trim().Length > 0)
			{
				if (AuditDefinition.AuditDefinitionKey <= 1)
				{
					AuditDefinition.StockArea.StockAreaKey = StockArea.StockAreaKey;
					AuditDefinition.IsDeleted = 0;
					result = AuditDefinition.LoadByID();
					if (result.HasFailed) return result;
					if (result.IsNoDataFound) return Result.Failure(87897, "Audit code '" + AuditDefinition.AuditCode.Trim() + "' does not exist in the stock area.");
				}
				auditKey = Db.Key(AuditDefinition.AuditDefinitionKey);
			}
			return Result.Success;
		}

		object[] Values(int auditKey)
		{
			return new object[] { "@PART", Db.Key(Part.PartKey), "@LOC", Db.Key(StockLocation.StockLocationKey), "@AREA", Db.Key(StockArea.StockAreaKey), "@AUDIT", auditKey,
				"@PRIM", Db.YN(PrimaryLocation), "@AUTO", Db.YN(AutoRequisitioned), "@ORDER", Db.YN(CanBeOrdered), "@BID", BidPeriod, "@LEAD", PurchaseOrderLeadTime,
				"@CONF", ReorderLevelConfidenceFactor, "@LVL", ReorderLevel, "@QTY", ReorderQuantity, "@MAX", MaximumQuantityOnHand, "@CARRY", CarryCost,
				"@USAGE", EstimatedYearlyUsage, "@SLVL", SeasonalDemandExtraLevel, "@SQTY", SeasonalDemandExtraQty, "@SFROM", SeasonalDemandFrom ?? "",
				"@STO", SeasonalDemandTo ?? "", "@COST", CostingMethod ?? "", "@PERUOI", QuantityPerUOI, "@UOI", UnitOfIssue ?? "", "@BY", AddedBy ?? "",
				"@AT", Db.When(AddedDateTime), "@KEY", StockInformationKey };
		}

		public override Result Add()
		{
			int auditKey;
			Result result = Resolve(out auditKey);
			if (result.HasFailed) return result;
			long id;
			result = Db.Exec(this, "INSERT INTO INVENTORY.PRTSTK (PRTKEY, STKLOCKEY, STKAREAKEY, AUDITKEY, PRIMLOC, AUTOREQ, CANORDER, BIDPERIOD, POLEADTIME, REORDCONF, REORDLVL,"
				+ " REORDQTY, MAXQOH, CARRYCOST, YEARUSAGE, SEASLVL, SEASQTY, SEASFROM, SEASTO, COSTMETHOD, QTYPERUOI, UOI, ADDEDBY, ADDEDDT, DELETED) VALUES (@PART, @LOC, @AREA,"
				+ " @AUDIT, @PRIM, @AUTO, @ORDER, @BID, @LEAD, @CONF, @LVL, @QTY, @MAX, @CARRY, @USAGE, @SLVL, @SQTY, @SFROM, @STO, @COST, @PERUOI, @UOI, @BY, @AT, 0)",
				out id, Values(auditKey));
			if (result.IsSuccess)
			{
				int before = StockInformationKey;
				Provider.OnRollBack(() => StockInformationKey = before);
				StockInformationKey = (int)id;
				lots = null;
			}
			return result;
		}

		/// <summary>Updates the row (a deleted row stays deleted: only Delete marks it).</summary>
		public override Result Update()
		{
			int auditKey;
			Result result = Resolve(out auditKey);
			if (result.HasFailed) return result;
			return Db.Exec(this, "UPDATE INVENTORY.PRTSTK SET PRTKEY = @PART, STKLOCKEY = @LOC, STKAREAKEY = @AREA, AUDITKEY = @AUDIT, PRIMLOC = @PRIM, AUTOREQ = @AUTO,"
				+ " CANORDER = @ORDER, BIDPERIOD = @BID, POLEADTIME = @LEAD, REORDCONF = @CONF, REORDLVL = @LVL, REORDQTY = @QTY, MAXQOH = @MAX, CARRYCOST = @CARRY,"
				+ " YEARUSAGE = @USAGE, SEASLVL = @SLVL, SEASQTY = @SQTY, SEASFROM = @SFROM, SEASTO = @STO, COSTMETHOD = @COST, QTYPERUOI = @PERUOI, UOI = @UOI"
				+ " WHERE STKKEY = @KEY", Values(auditKey));
		}

		/// <summary>Marks the row deleted; when it was the part's primary location another location of the part becomes primary (87890).</summary>
		public override Result Delete()
		{
			Result result = Db.Exec(this, "UPDATE INVENTORY.PRTSTK SET DELETED = 1, PRIMLOC = 'N' WHERE STKKEY = @KEY", "@KEY", StockInformationKey);
			if (result.HasFailed) return result;
			IsDeleted = 1;
			if (PrimaryLocation)
			{
				PrimaryLocation = false;
				result += Db.EnsurePrimary(this, StockArea.StockAreaKey, Part.PartKey, Part.PartNumber);
			}
			return result;
		}

		bool AtLocation()
		{
			return StockLocation.StockLocationKey > 1 && StockLocation.LocationName.Trim().Length > 0;
		}

		/// <summary>Keeps one primary location per part in the stock area (changes reported as 87890), then updates the row.</summary>
		public Result ValidateAndUpdate()
		{
			Result result = ((PartCatalog.PartCatalogComponent)Part).Resolve();
			if (result.HasFailed) return result;
			if (!AtLocation()) PrimaryLocation = false;
			else
			{
				DataTable table;
				result = Db.Query(this, "SELECT S.STKKEY, L.STKLOC FROM INVENTORY.PRTSTK S JOIN INVENTORY.PRTLOC L ON L.STKLOCKEY = S.STKLOCKEY WHERE S.STKAREAKEY = @AREA"
					+ " AND S.PRTKEY = @PART AND S.STKKEY != @KEY AND S.DELETED = 0 AND L.DELETED = 0 AND S.PRIMLOC = 'Y'", out table,
					"@AREA", StockArea.StockAreaKey, "@PART", Part.PartKey, "@KEY", StockInformationKey);
				if (result.HasFailed) return result;
				if (PrimaryLocation && table.Rows.Count > 0)
				{
					result = Db.Exec(this, "UPDATE INVENTORY.PRTSTK SET PRIMLOC = 'N' WHERE STKAREAKEY = @AREA AND PRTKEY = @PART AND STKKEY != @KEY",
						"@AREA", StockArea.StockAreaKey, "@PART", Part.PartKey, "@KEY", StockInformationKey);
					if (result.HasFailed) return result;
					result = Db.PrimaryChanged(StockLocation.LocationName, Part.PartNumber);
				}
				else if (!PrimaryLocation && table.Rows.Count == 0)
				{
					PrimaryLocation = true;
					result = Db.PrimaryChanged(StockLocation.LocationName, Part.PartNumber);
				}
			}
			Result update = Update();
			return update.HasFailed ? update : result + update;
		}
	}

	/// <summary>Stock information of a stock area (StockArea: its key) or of a location.</summary>
	public class StockInformationCollection : ComponentCollection, IStockInformationCollection
	{
		static readonly Dictionary<string, string> columns = new Dictionary<string, string>
		{
			{ "StockInformation.StockInformationKey", "S.STKKEY" }, { "StockInformation.IsDeleted", "S.DELETED" },
			{ "StockInformation.StockArea", "S.STKAREAKEY" }, { "StockInformation.StockArea.StockAreaKey", "S.STKAREAKEY" },
			{ "StockInformation.Part", "S.PRTKEY" }, { "StockInformation.Part.PartKey", "S.PRTKEY" },
			{ "StockInformation.StockLocation", "S.STKLOCKEY" }, { "StockInformation.StockLocation.StockLocationKey", "S.STKLOCKEY" },
			{ "StockInformation.PrimaryLocation", "S.PRIMLOC" }, { "StockInformation.AuditDefinition.AuditDefinitionKey", "S.AUDITKEY" },
		};

		public int StockArea { get; set; }

		/// <summary>The location that holds the collection, when it is a location's.</summary>
		internal IStockLocation OwnerLocation { get; set; }

		/// <summary>The stock area that holds the collection, when it is a stock area's parts without a location.</summary>
		internal IStockArea OwnerArea { get; set; }

		protected override IComponent CreateChild() { return new StockInformationComponent { CurrentUser = CurrentUser }; }

		protected override int KeyOf(IComponent child) { return ((IStockInformation)child).StockInformationKey; }

		/// <summary>The live stock information of the location, else of the stock area.</summary>
		public override Result Load()
		{
			DBOperativeCollection operatives = new DBOperativeCollection();
			if (OwnerLocation != null)
				operatives.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockLocation.StockLocationKey", ComparisonOperator.Equal, OwnerLocation.StockLocationKey));
			else
				operatives.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockAreaKey", ComparisonOperator.Equal, StockArea));
			operatives.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
			return Load(operatives);
		}

		public override Result Load(DBOperativeCollection operatives)
		{
			List<object> parameters = new List<object>();
			string where;
			Result result = Db.Where(operatives, columns, parameters, out where);
			return result.HasFailed ? result : Select(where, parameters);
		}

		/// <summary>The stock area's live parts without a location (location key 1 or the blank location " ").</summary>
		internal Result LoadWithoutLocation()
		{
			return Select(" AND S.STKAREAKEY = @AREA AND S.DELETED = 0 AND (S.STKLOCKEY <= 1 OR L.STKLOC = ' ')", new List<object> { "@AREA", StockArea });
		}

		Result Select(string where, List<object> parameters)
		{
			Items.Clear();
			DataTable table;
			Result result = Db.Query(this, "SELECT S.* FROM INVENTORY.PRTSTK S LEFT JOIN INVENTORY.PRTLOC L ON L.STKLOCKEY = S.STKLOCKEY WHERE S.STKKEY > 1" + where
				+ " ORDER BY S.STKKEY", out table, parameters.ToArray());
			foreach (DataRow row in table.Rows)
			{
				StockInformationComponent info = (StockInformationComponent)CreateChild();
				info.Fill(row);
				Items.Add(info);
			}
			return result;
		}

		public Result ValidateAndAdd(IStockInformation stockInformation, bool inLocation)
		{
			Result result = ((PartCatalog.PartCatalogComponent)stockInformation.Part).Resolve();
			if (result.HasFailed) return result;
			if (stockInformation.Part.PartKey <= 1) return Result.Failure(87896, "A part is required.");
			int parts = 0;
			foreach (IStockInformation member in Items)
			{
				if (member == stockInformation || member.IsDeleted != 0) continue;
				if (Db.SamePart(member.Part, stockInformation.Part))
					return Result.Failure(87894, "Part '" + stockInformation.Part.PartNumber.Trim() + "' is already there.");
				parts++;
			}
			if (inLocation)
			{
				if (OwnerLocation != null && parts > 0 && OwnerLocation.StockArea.StockAreaKey > 1 && !OwnerLocation.StockArea.AreMultiplesPerLocationAllowed)
					return Result.Failure(87893, "Location '" + OwnerLocation.LocationName.Trim() + "' can hold one part only: the stock area does not allow multiple parts per location.");
			}
			else
			{
				stockInformation.PrimaryLocation = false;
			}
			return Items.Contains(stockInformation) ? result : result + Add(stockInformation);
		}
	}
}
