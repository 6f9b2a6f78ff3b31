// Stand-in of the Welririx platform: stock locations (INVENTORY.PRTLOC) and the location collection that keeps the location rules.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory.StockInformation;
using Welririx.Resources;

namespace Welririx.Inventory.StockLocation
{
	public class StockLocationComponent : Component, IStockLocation
	{
		IStockArea stockArea;
		StockInformationCollection infos;

		public int StockLocationKey { get; set; }
		public string LocationName { get; set; }
		public string LocationDescription { get; set; }
		public double Size { get; set; }
		public UnitOfMeasure UnitOfMeasure { get; set; }

		public StockLocationComponent()
		{
			Clear();
		}

		public IStockArea StockArea
		{
			get { return stockArea ?? (stockArea = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", this, CurrentUser)); }
			set { stockArea = value; }
		}

		/// <summary>The stock information of this location, loaded on first use.</summary>
		public IStockInformationCollection LocationStockInformation
		{
			get
			{
				if (infos == null)
				{
					infos = new StockInformationCollection { CurrentUser = CurrentUser, OwnerLocation = this };
					if (StockLocationKey > 1) infos.Load();
				}
				return infos;
			}
		}

		public override Result Clear()
		{
			StockLocationKey = 0;
			LocationName = "";
			LocationDescription = "";
			Size = 0;
			UnitOfMeasure = new UnitOfMeasure();
			IsDeleted = 0;
			stockArea = null;
			infos = null;
			return Result.Success;
		}

		public override Result CopyFrom(IComponent source)
		{
			Result result = base.CopyFrom(source);
			IStockLocation location = source as IStockLocation;
			if (location != null)
			{
				UnitOfMeasure = new UnitOfMeasure { Code = location.UnitOfMeasure.Code };
				StockArea = location.StockArea;
			}
			return result;
		}

		public override Result LoadByKey()
		{
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.PRTLOC WHERE STKLOCKEY = @KEY", Fill, "@KEY", StockLocationKey);
		}

		/// <summary>By name within the stock area (StockArea.StockAreaKey, else the stock area's name).</summary>
		public override Result LoadByID()
		{
			if (StockArea.StockAreaKey <= 1 && StockArea.StockArea.Trim().Length > 0)
			{
				int deleted = StockArea.IsDeleted;
				StockArea.IsDeleted = 0;
				Result found = StockArea.LoadByID();
				StockArea.IsDeleted = deleted;
				if (found.HasFailed || found.IsNoDataFound) return found;
			}
			return Db.LoadRow(this, "SELECT * FROM INVENTORY.PRTLOC WHERE STKLOC = @NAME AND STKAREAKEY = @AREA AND DELETED = @DELETED AND STKLOCKEY > 1 ORDER BY STKLOCKEY",
				Fill, "@NAME", LocationName ?? "", "@AREA", StockArea.StockAreaKey, "@DELETED", IsDeleted);
		}

		internal void Fill(DataRow row)
		{
			int key = Db.Int(row, "STKLOCKEY");
			if (key != StockLocationKey) infos = null;
			StockLocationKey = key;
			LocationName = Db.Str(row, "STKLOC");
			LocationDescription = Db.Str(row, "LOCDESC");
			Size = Db.Dbl(row, "LOCSIZE");
			UnitOfMeasure = new UnitOfMeasure { Code = Db.Str(row, "UOM") };
			AddedBy = Db.Str(row, "ADDEDBY");
			AddedDateTime = Db.Date(row, "ADDEDDT");
			IsDeleted = Db.Int(row, "DELETED");
			int areaKey = Db.Int(row, "STKAREAKEY");
			if (StockArea.StockAreaKey != areaKey || StockArea.StockArea.Length == 0)
			{
				stockArea = null;
				StockArea.StockAreaKey = areaKey;
				StockArea.LoadByKey();
			}
		}

		Result CheckName()
		{
			if ((LocationName ?? "").Length == 0) return Result.Failure(87898, "A location name is required.");
			DataTable table;
			Result result = Db.Query(this, "SELECT COUNT(*) AS N FROM INVENTORY.PRTLOC WHERE STKLOC = @NAME AND STKAREAKEY = @AREA AND DELETED = 0 AND STKLOCKEY != @KEY",
				out table, "@NAME", LocationName, "@AREA", Db.Key(StockArea.StockAreaKey), "@KEY", StockLocationKey);
			if (result.IsSuccess && Db.Int(table.Rows[0], "N") > 0)
				return Result.Failure(87891, "Location '" + LocationName.Trim() + "' already exists in the stock area.");
			return result;
		}

		object[] Values()
		{
			return new object[] { "@AREA", Db.Key(StockArea.StockAreaKey), "@NAME", LocationName, "@DESC", LocationDescription ?? "", "@SIZE", Size,
				"@UOM", UnitOfMeasure.Code ?? "", "@BY", AddedBy ?? "", "@AT", Db.When(AddedDateTime), "@KEY", StockLocationKey };
		}

		/// <summary>Inserts the location; with ProcessCollectionsRecursively also its stock information.</summary>
		public override Result Add()
		{
			Result result = CheckName();
			if (result.HasFailed) return result;
			long id;
			result = Db.Exec(this, "INSERT INTO INVENTORY.PRTLOC (STKAREAKEY, STKLOC, LOCDESC, LOCSIZE, UOM, ADDEDBY, ADDEDDT, DELETED) VALUES (@AREA, @NAME, @DESC, @SIZE, @UOM, @BY, @AT, 0)",
				out id, Values());
			if (result.HasFailed) return result;
			int before = StockLocationKey;
			Provider.OnRollBack(() => StockLocationKey = before);
			StockLocationKey = (int)id;
			return ProcessCollectionsRecursively ? result + SaveMembers() : result;
		}

		/// <summary>Updates the location; with ProcessCollectionsRecursively also updates or inserts its stock information.</summary>
		public override Result Update()
		{
			Result result = CheckName();
			if (result.HasFailed) return result;
			result = Db.Exec(this, "UPDATE INVENTORY.PRTLOC SET STKAREAKEY = @AREA, STKLOC = @NAME, LOCDESC = @DESC, LOCSIZE = @SIZE, UOM = @UOM WHERE STKLOCKEY = @KEY", Values());
			if (result.HasFailed) return result;
			return ProcessCollectionsRecursively ? result + SaveMembers() : result;
		}

		Result SaveMembers()
		{
			Result result = Result.Success;
			if (infos == null) return result;
			foreach (IStockInformation info in infos)
			{
				info.StockLocation.StockLocationKey = StockLocationKey;
				info.StockLocation.LocationName = LocationName;
				info.StockArea.StockAreaKey = StockArea.StockAreaKey;
				result += info.StockInformationKey > 1 ? info.Update() : info.Add();
				if (result.HasFailed) return result;
			}
			return result;
		}

		/// <summary>Marks the location and its stock information deleted; a part whose primary location it was gets another (87890).</summary>
		public override Result Delete()
		{
			DataTable primaries;
			Result result = Db.Query(this, "SELECT DISTINCT S.PRTKEY, P.PRTNO, S.STKAREAKEY FROM INVENTORY.PRTSTK S JOIN INVENTORY.PRTCAT P ON P.PRTKEY = S.PRTKEY"
				+ " WHERE S.STKLOCKEY = @KEY AND S.DELETED = 0 AND S.PRIMLOC = 'Y'", out primaries, "@KEY", StockLocationKey);
			if (result.HasFailed) return result;
			result += Db.Exec(this, "UPDATE INVENTORY.PRTLOC SET DELETED = 1 WHERE STKLOCKEY = @KEY", "@KEY", StockLocationKey);
			result += Db.Exec(this, "UPDATE INVENTORY.PRTSTK SET DELETED = 1, PRIMLOC = 'N' WHERE STKLOCKEY = @KEY", "@KEY", StockLocationKey);
			if (result.HasFailed) return result;
			IsDeleted = 1;
			if (infos != null)
			{
				foreach (IStockInformation info in infos)
				{
					info.IsDeleted = 1;
					info.PrimaryLocation = false;
				}
			}
			foreach (DataRow row in primaries.Rows)
			{
				result += Db.EnsurePrimary(this, Db.Int(row, "STKAREAKEY"), Db.Int(row, "PRTKEY"), Db.Str(row, "PRTNO"));
			}
			return result;
		}
	}

	/// <summary>The locations of a stock area (StockArea: its key); keeps unique names, the multiples rule and one primary location per part.</summary>
	public class StockLocationCollection : ComponentCollection, IStockLocationCollection
	{
		static readonly Dictionary<string, string> columns = new Dictionary<string, string>
		{
			{ "StockLocation.StockLocationKey", "STKLOCKEY" }, { "StockLocation.LocationName", "STKLOC" }, { "StockLocation.LocationDescription", "LOCDESC" },
			{ "StockLocation.IsDeleted", "DELETED" }, { "StockLocation.StockArea", "STKAREAKEY" }, { "StockLocation.StockArea.StockAreaKey", "STKAREAKEY" },
		};

		public int StockArea { get; set; }

		/// <summary>The stock area that holds the collection, when it is a stock area's.</summary>
		internal IStockArea Owner { get; set; }

		protected override IComponent CreateChild() { return new StockLocationComponent { CurrentUser = CurrentUser }; }

		protected override int KeyOf(IComponent child) { return ((IStockLocation)child).StockLocationKey; }

		/// <summary>The stock area's live locations, without the blank location " " of its parts without a location.</summary>
		public override Result Load()
		{
			DBOperativeCollection operatives = new DBOperativeCollection();
			operatives.Add(new IDOperativeByCommonID("Inventory", "StockLocation.StockArea.StockAreaKey", ComparisonOperator.Equal, StockArea));
			operatives.Add(new IDOperativeByCommonID("Inventory", "StockLocation.IsDeleted", ComparisonOperator.Equal, 0));
			operatives.Add(new IDOperativeByCommonID("Inventory", "StockLocation.LocationName", ComparisonOperator.NotEqual, " "));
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
			result = Db.Query(this, "SELECT * FROM INVENTORY.PRTLOC WHERE STKLOCKEY > 1" + where + " ORDER BY STKLOC", out table, parameters.ToArray());
			foreach (DataRow row in table.Rows)
			{
				StockLocationComponent location = (StockLocationComponent)CreateChild();
				if (Owner != null) location.StockArea = Owner;
				location.Fill(row);
				Items.Add(location);
			}
			return result;
		}

		bool MultiplesAllowed()
		{
			if (Owner != null) return Owner.AreMultiplesPerLocationAllowed;
			if (StockArea <= 1) return true;
			IStockArea area = (IStockArea)ServerApplication.NewComponent("Welririx.Inventory.StockArea", this, CurrentUser);
			area.StockAreaKey = StockArea;
			area.LoadByKey();
			return area.AreMultiplesPerLocationAllowed;
		}

		static bool Same(IStockLocation a, IStockLocation b)
		{
			return a == b || (a.StockLocationKey > 1 && a.StockLocationKey == b.StockLocationKey);
		}

		int IndexOf(IStockLocation location)
		{
			int index = Items.FindIndex(c => Same((IStockLocation)c, location));
			if (index < 0) index = Items.FindIndex(c => ((IStockLocation)c).LocationName == location.LocationName);
			return index;
		}

		/// <summary>Checks the location against the other members; the primary location changes are reported as 87890.</summary>
		Result Validate(IStockLocation location)
		{
			string name = (location.LocationName ?? "").Trim();
			if (name.Length == 0) return Result.Failure(87898, "A location name is required.");
			foreach (IStockLocation other in Items)
			{
				if (!Same(other, location) && string.Equals(other.LocationName.Trim(), name, StringComparison.OrdinalIgnoreCase))
					return Result.Failure(87891, "Location '" + name + "' already exists in the stock area.");
			}
			int parts = 0;
			foreach (IStockInformation info in location.LocationStockInformation)
			{
				if (info.IsDeleted == 0 && Db.HasPart(info)) parts++;
			}
			if (parts > 1 && !MultiplesAllowed())
				return Result.Failure(87893, "Location '" + name + "' can hold one part only: the stock area does not allow multiple parts per location.");

			Result result = Result.Success;
			foreach (IStockInformation info in location.LocationStockInformation)
			{
				if (info.IsDeleted != 0 || !Db.HasPart(info)) continue;
				List<IStockInformation> primaries = new List<IStockInformation>();
				foreach (IStockLocation other in Items)
				{
					if (Same(other, location)) continue;
					foreach (IStockInformation otherInfo in other.LocationStockInformation)
					{
						if (otherInfo.IsDeleted == 0 && otherInfo.PrimaryLocation && Db.SamePart(otherInfo.Part, info.Part))
							primaries.Add(otherInfo);
					}
				}
				if (info.PrimaryLocation && primaries.Count > 0)
				{
					foreach (IStockInformation old in primaries)
						old.PrimaryLocation = false;
					result += Db.PrimaryChanged(name, info.Part.PartNumber);
				}
				else if (!info.PrimaryLocation && primaries.Count == 0)
				{
					info.PrimaryLocation = true;
					result += Db.PrimaryChanged(name, info.Part.PartNumber);
				}
			}
			return result;
		}

		public Result ValidateAndAdd(IStockLocation stockLocation)
		{
			Result result = Validate(stockLocation);
			if (result.HasFailed) return result;
			if (stockLocation.StockArea.StockAreaKey <= 1 && StockArea > 1) stockLocation.StockArea.StockAreaKey = StockArea;
			return result + Add(stockLocation);
		}

		/// <summary>Replaces the member with the same key (or name) by the location, after the checks.</summary>
		public Result ValidateAndUpdate(IStockLocation stockLocation)
		{
			int index = IndexOf(stockLocation);
			if (index >= 0) Items.RemoveAt(index);
			Result result = Validate(stockLocation);
			if (result.HasFailed)
			{
				if (index >= 0) Items.Insert(index, stockLocation);
				return result;
			}
			Items.Insert(index >= 0 ? index : Items.Count, stockLocation);
			return result;
		}

		/// <summary>Parts whose primary location this was get another location of the collection as primary (87890).</summary>
		public Result DeleteAndValidate(IStockLocation stockLocation, bool saveToDatabase)
		{
			int index = IndexOf(stockLocation);
			if (index < 0) return Result.Failure(9006, "Location '" + stockLocation.LocationName + "' is not in the stock area.");
			IStockLocation member = (IStockLocation)Items[index];
			Items.RemoveAt(index);
			Result result = Result.Success;
			foreach (IStockInformation info in member.LocationStockInformation)
			{
				if (info.IsDeleted == 0 && info.PrimaryLocation && Db.HasPart(info))
					result += MovePrimary(member, info, saveToDatabase);
				if (result.HasFailed) return result;
			}
			if (saveToDatabase && member.StockLocationKey > 1)
				result += member.Delete();
			return result;
		}

		public Result DeleteAStockInformation(IStockLocation stockLocation, IStockInformation stockInformation, bool saveToDatabase, bool removeFromLocation)
		{
			if (stockInformation == null) return Result.Failure(9003, "No stock information to delete");
			int index = IndexOf(stockLocation);
			IStockLocation member = index >= 0 ? (IStockLocation)Items[index] : stockLocation;
			if (removeFromLocation)
			{
				RemoveInfo(member, stockInformation);
				if (member != stockLocation) RemoveInfo(stockLocation, stockInformation);
			}
			Result result = Result.Success;
			if (stockInformation.PrimaryLocation && Db.HasPart(stockInformation))
			{
				result += MovePrimary(member, stockInformation, saveToDatabase);
				if (result.HasFailed) return result;
			}
			if (saveToDatabase && stockInformation.StockInformationKey > 1)
				result += stockInformation.Delete();
			stockInformation.IsDeleted = 1;
			return result;
		}

		static void RemoveInfo(IStockLocation location, IStockInformation stockInformation)
		{
			IStockInformationCollection infos = location.LocationStockInformation;
			for (int i = infos.Count - 1; i >= 0; i--)
			{
				IStockInformation info = (IStockInformation)infos[i];
				if (info == stockInformation || (info.StockInformationKey > 1 && info.StockInformationKey == stockInformation.StockInformationKey)
					|| (stockInformation.StockInformationKey <= 1 && Db.SamePart(info.Part, stockInformation.Part)))
					infos.RemoveAt(i);
			}
		}

		/// <summary>Makes another location of the collection that holds the part its primary location.</summary>
		Result MovePrimary(IStockLocation from, IStockInformation stockInformation, bool saveToDatabase)
		{
			foreach (IStockLocation other in Items)
			{
				if (Same(other, from)) continue;
				foreach (IStockInformation info in other.LocationStockInformation)
				{
					if (info != stockInformation && info.IsDeleted == 0 && Db.SamePart(info.Part, stockInformation.Part)
						&& !(info.StockInformationKey > 1 && info.StockInformationKey == stockInformation.StockInformationKey))
					{
						stockInformation.PrimaryLocation = false;
						info.PrimaryLocation = true;
						Result result = saveToDatabase && info.StockInformationKey > 1 ? info.Update() : Result.Success;
						return result.HasFailed ? result : Db.PrimaryChanged(other.LocationName, info.Part.PartNumber);
					}
				}
			}
			return Result.Success;
		}
	}
}
