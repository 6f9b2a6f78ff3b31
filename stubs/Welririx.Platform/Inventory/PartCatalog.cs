// Stand-in of the Welririx platform: the part catalog component (INVENTORY.PRTCAT; another module fills it).
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory.PartCatalog
{
	public class PartCatalogComponent : Component, IPartCatalog
	{
		public int PartKey { get; set; }
		public string PartNumber { get; set; }
		public string Description { get; set; }
		public string CostingMethod { get; set; }
		public bool IsTrackedByLotNumber { get; set; }
		public bool IsSerialized { get; set; }

		public PartCatalogComponent()
		{
			Clear();
		}

		public override Result Clear()
		{
			PartKey = 0;
			PartNumber = "";
			Description = "";
			CostingMethod = "";
			IsTrackedByLotNumber = false;
			IsSerialized = false;
			IsDeleted = 0;
			return Result.Success;
		}

		/// <summary>By key when there is one, else by part number.</summary>
		public override Result Load()
		{
			return PartKey > 0 ? LoadByKey() : LoadByID();
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.PRTCAT WHERE PRTKEY = @KEY", Fill, "@KEY", PartKey);
		}

		public override Result LoadByID()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.PRTCAT WHERE PRTNO = @NO AND DELETED = @DELETED AND PRTKEY > 1 ORDER BY PRTKEY",
				Fill, "@NO", (PartNumber ?? "").Trim(), "@DELETED", IsDeleted);
		}

		void Fill(DataRow row)
		{
			PartKey = Db.Int(row, "PRTKEY");
			PartNumber = Db.Str(row, "PRTNO");
			Description = Db.Str(row, "PRTDESC");
			CostingMethod = Db.Str(row, "COSTMETHOD");
			IsTrackedByLotNumber = Db.Flag(row, "LOTTRACK");
			IsSerialized = Db.Flag(row, "SERIALIZED");
			IsDeleted = Db.Int(row, "DELETED");
		}

		/// <summary>Resolves the part number to its key: 1 when empty, a failure when the catalog lacks it.</summary>
		internal Result Resolve()
		{
			if (PartKey > 1) return Result.Success;
			if (PartNumber.Trim().Length == 0)
			{
				PartKey = 1;
				return Result.Success;
			}
			IsDeleted = 0;
			Result result = LoadByID();
			if (result.HasFailed) return result;
			return result.IsNoDataFound ? Result.Failure(87896, "Part '" + PartNumber.Trim() + "' is not in the part catalog.") : Result.Success;
		}
	}
}
