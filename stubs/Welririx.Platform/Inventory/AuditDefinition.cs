// Stand-in of the Welririx platform: audit definitions of a stock area (INVENTORY.AUDITDEF) and their collection.
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Inventory.AuditDefinition
{
	public class AuditDefinitionComponent : Component, IAuditDefinition
	{
		IStockArea stockArea;
		IEventHandler formula;

		public int AuditDefinitionKey { get; set; }
		public string AuditCode { get; set; }
		public string Description { get; set; }

		public AuditDefinitionComponent()
		{
			Clear();
		}

		public IStockArea StockArea
		{
			get { return stockArea ?? (stockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", this, CurrentUser)); }
			set { stockArea = value; }
		}

		/// <summary>The criteria formula: a handler of the event Inventory/StockInformation/AuditAddCriteria.</summary>
		public IEventHandler AuditCriteriaFormula
		{
			get
			{
				if (formula == null)
				{
					Core.Events.EventHandler handler = (Core.Events.EventHandler)ServerApplication.NewComponent("Welririx.Core.EventHandler", this, CurrentUser);
					handler.ProductFamilyName = "Inventory";
					handler.BusinessObjectName = "StockInformation";
					handler.EventName = "AuditAddCriteria";
					formula = handler;
				}
				return formula;
			}
			set { formula = value; }
		}

		public override Result Clear()
		{
			AuditDefinitionKey = 0;
			AuditCode = "";
			Description = "";
			IsDeleted = 0;
			stockArea = null;
			formula = null;
			return Result.Success;
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.AUDITDEF WHERE AUDITKEY = @KEY", Fill, "@KEY", AuditDefinitionKey);
		}

		/// <summary>By audit code within the stock area.</summary>
		public override Result LoadByID()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.AUDITDEF WHERE AUDITCODE = @CODE AND STKAREAKEY = @AREA AND DELETED = @DELETED AND AUDITKEY > 1",
				Fill, "@CODE", AuditCode.Trim(), "@AREA", StockArea.StockAreaKey, "@DELETED", IsDeleted);
		}

		internal void Fill(DataRow row)
		{
			AuditDefinitionKey = Db.Int(row, "AUDITKEY");
			AuditCode = Db.Str(row, "AUDITCODE");
			Description = Db.Str(row, "AUDITDESC");
			IsDeleted = Db.Int(row, "DELETED");
			if (StockArea.StockAreaKey != Db.Int(row, "STKAREAKEY"))
			{
				StockArea.Clear();
				StockArea.StockAreaKey = Db.Int(row, "STKAREAKEY");
				StockArea.LoadByKey();
			}
			AuditCriteriaFormula.Clear();
			AuditCriteriaFormula.HandlerKey = Db.Int(row, "HANDLERKEY");
			if (AuditCriteriaFormula.HandlerKey > 1) AuditCriteriaFormula.LoadByKey();
		}

		Result Check()
		{
			if (AuditCode.Trim().Length == 0) return Result.Failure(87897, "An audit code is required.");
			DataTable table;
			Result result = Db.Query(this, "SELECT COUNT(*) AS N FROM INVENTORY.AUDITDEF WHERE AUDITCODE = @CODE AND STKAREAKEY = @AREA AND DELETED = 0 AND AUDITKEY != @KEY",
				out table, "@CODE", AuditCode.Trim(), "@AREA", Db.Key(StockArea.StockAreaKey), "@KEY", AuditDefinitionKey);
			if (result.IsSuccess && Db.Int(table.Rows[0], "N") > 0)
				return Result.Failure(87895, "Audit code '" + AuditCode.Trim() + "' already exists in the stock area.");
			return result;
		}

		int HandlerKey()
		{
			return AuditCriteriaFormula.HandlerDisplayName.Trim().Length > 0 ? Db.Key(AuditCriteriaFormula.HandlerKey) : 1;
		}

		public override Result Add()
		{
			Result result = Check();
			if (result.HasFailed) return result;
			long id;
			result = Db.Exec(this, "INSERT INTO INVENTORY.AUDITDEF (STKAREAKEY, AUDITCODE, AUDITDESC, HANDLERKEY, DELETED) VALUES (@AREA, @CODE, @DESC, @HANDLER, 0)",
				out id, "@AREA", Db.Key(StockArea.StockAreaKey), "@CODE", AuditCode.Trim(), "@DESC", Description ?? "", "@HANDLER", HandlerKey());
			if (result.HasFailed) return result;
			int before = AuditDefinitionKey;
			Provider.OnRollBack(() => AuditDefinitionKey = before);
			AuditDefinitionKey = (int)id;
			return result;
		}

		public override Result Update()
		{
			Result result = Check();
			if (result.HasFailed) return result;
			return Db.Exec(this, "UPDATE INVENTORY.AUDITDEF SET STKAREAKEY = @AREA, AUDITCODE = @CODE, AUDITDESC = @DESC, HANDLERKEY = @HANDLER WHERE AUDITKEY = @KEY",
				"@AREA", Db.Key(StockArea.StockAreaKey), "@CODE", AuditCode.Trim(), "@DESC", Description ?? "", "@HANDLER", HandlerKey(), "@KEY", AuditDefinitionKey);
		}

		public override Result Delete()
		{
			Result result = Db.Exec(this, "UPDATE INVENTORY.AUDITDEF SET DELETED = 1 WHERE AUDITKEY = @KEY", "@KEY", AuditDefinitionKey);
			if (result.IsSuccess) IsDeleted = 1;
			return result;
		}
	}

	/// <summary>The audit definitions of a stock area (StockArea: its key).</summary>
	public class AuditDefinitionCollection : ComponentCollection
	{
		static readonly Dictionary<string, string> columns = new Dictionary<string, string>
		{
			{ "AuditDefinition.AuditDefinitionKey", "AUDITKEY" }, { "AuditDefinition.AuditCode", "AUDITCODE" },
			{ "AuditDefinition.Description", "AUDITDESC" }, { "AuditDefinition.IsDeleted", "DELETED" },
			{ "AuditDefinition.StockArea", "STKAREAKEY" }, { "AuditDefinition.StockArea.StockAreaKey", "STKAREAKEY" },
		};

		int unsavedKey;

		public int StockArea { get; set; }

		protected override IComponent CreateChild() { return new AuditDefinitionComponent { CurrentUser = CurrentUser }; }

		/// <summary>An unsaved member gets a temporary negative key, so that RemoveByKey finds it.</summary>
		public override Result Add(IComponent child)
		{
			IAuditDefinition audit = child as IAuditDefinition;
			if (audit != null && audit.AuditDefinitionKey == 0) audit.AuditDefinitionKey = --unsavedKey;
			return base.Add(child);
		}

		protected override int KeyOf(IComponent child) { return ((IAuditDefinition)child).AuditDefinitionKey; }

		public override Result Load()
		{
			DBOperativeCollection operatives = new DBOperativeCollection();
			operatives.Add(new IDOperativeByCommonID("Inventory", "AuditDefinition.StockArea.StockAreaKey", ComparisonOperator.Equal, StockArea));
			operatives.Add(new IDOperativeByCommonID("Inventory", "AuditDefinition.IsDeleted", ComparisonOperator.Equal, 0));
			return Load(operatives);
		}

		public override Result Load(DBOperativeCollection operatives)
		{
			Items.Clear();
			List<object> parameters = new List<object>();
			string where;
			Result result = Db.Where(operatives, columns, parameters, out where);
			if (result.HasFailed) return result;
			DataTable table;
			result = Db.Query(this, "SELECT * FROM INVENTORY.AUDITDEF WHERE AUDITKEY > 1" + where + " ORDER BY AUDITCODE", out table, parameters.ToArray());
			foreach (DataRow row in table.Rows)
			{
				AuditDefinitionComponent audit = (AuditDefinitionComponent)CreateChild();
				audit.Fill(row);
				Items.Add(audit);
			}
			return result;
		}
	}
}
