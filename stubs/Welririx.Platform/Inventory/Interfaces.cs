// Stand-in of the Welririx platform: the Inventory business component interfaces the Stock Area Setup module calls.
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.Resources.Employee;

namespace Welririx.Inventory
{
	public interface IStockArea : IComponent
	{
		int StockAreaKey { get; set; }
		string StockArea { get; set; }
		string Description { get; set; }
		string CostingMethod { get; set; }
		bool LocationsRequired { get; set; }
		bool AreMultiplesPerLocationAllowed { get; set; }
		IEmployee StockAreaAdministrator { get; set; }
		IStockArea SupplyingStockArea { get; set; }
		Asset Asset { get; set; }
		IAssetType AssetType { get; set; }
		IStockLocationCollection StockLocations { get; }
		IStockInformationCollection StockAreaStockInformation { get; }
		ComponentCollection Audits { get; }

		/// <summary>True when the part does not already stand among the stock area's parts without a location.</summary>
		bool IsStockInformationUnique(IStockInformation stockInformation);
	}

	public interface IStockLocation : IComponent
	{
		int StockLocationKey { get; set; }
		string LocationName { get; set; }
		string LocationDescription { get; set; }
		double Size { get; set; }
		UnitOfMeasure UnitOfMeasure { get; set; }
		IStockArea StockArea { get; set; }
		IStockInformationCollection LocationStockInformation { get; }
	}

	public interface IStockInformation : IComponent
	{
		int StockInformationKey { get; set; }
		IPartCatalog Part { get; set; }
		IStockLocation StockLocation { get; set; }
		IStockArea StockArea { get; set; }
		IAuditDefinition AuditDefinition { get; set; }
		bool PrimaryLocation { get; set; }
		bool AutoRequisitioned { get; set; }
		bool CanBeOrdered { get; set; }
		int BidPeriod { get; set; }
		int PurchaseOrderLeadTime { get; set; }
		double ReorderLevelConfidenceFactor { get; set; }
		double ReorderLevel { get; set; }
		double ReorderQuantity { get; set; }
		double MaximumQuantityOnHand { get; set; }
		double CarryCost { get; set; }
		double EstimatedYearlyUsage { get; set; }
		double SeasonalDemandExtraLevel { get; set; }
		double SeasonalDemandExtraQty { get; set; }
		string SeasonalDemandFrom { get; set; }
		string SeasonalDemandTo { get; set; }
		string CostingMethod { get; set; }
		double QuantityPerUOI { get; set; }
		string UnitOfIssue { get; set; }
		double QuantityOnHand { get; }
		double QuantityAvailable { get; }
		double QuantityReserved { get; }
		/// <summary>The lots of this stock information (ILotTransaction).</summary>
		IList LotStockInformation { get; }
		/// <summary>The lots of this stock information in its location (IStockLotInfo).</summary>
		IList LocationLotStockInformation { get; }

		bool HasInformation();
		Result ValidateAndUpdate();
	}

	public interface IStockInformationCollection : IComponent, IEnumerable
	{
		int StockArea { get; set; }
		int Count { get; }
		IComponent this[int index] { get; }
		Result Add(IComponent child);
		Result Remove(IComponent child);
		Result RemoveAt(int index);
		Result RemoveByKey(int key);
		IComponent NewChild();
		Result Load(DBOperativeCollection operatives);
		void DisableAutoPage();
		/// <summary>Adds the stock information after checking its part; inLocation: the collection is a location's (the stock area's multiples rule applies), else the stock area's parts without a location.</summary>
		Result ValidateAndAdd(IStockInformation stockInformation, bool inLocation);
	}

	public interface IStockLocationCollection : IComponent, IEnumerable
	{
		int StockArea { get; set; }
		int MaxRecords { get; set; }
		int Count { get; }
		Result Add(IComponent child);
		Result RemoveAt(int index);
		void DisableAutoPage();
		Result ValidateAndAdd(IStockLocation stockLocation);
		Result ValidateAndUpdate(IStockLocation stockLocation);
		/// <summary>Removes the location; saveToDatabase: also soft-deletes it (and its stock information) in the database.</summary>
		Result DeleteAndValidate(IStockLocation stockLocation, bool saveToDatabase);
		/// <summary>Deletes one stock information of the location; saveToDatabase: soft-deletes its row; removeFromLocation: also removes it from the location's collection.</summary>
		Result DeleteAStockInformation(IStockLocation stockLocation, IStockInformation stockInformation, bool saveToDatabase, bool removeFromLocation);
	}

	public interface IPartCatalog : IComponent
	{
		int PartKey { get; set; }
		string PartNumber { get; set; }
		string Description { get; set; }
		string CostingMethod { get; set; }
		bool IsTrackedByLotNumber { get; set; }
		bool IsSerialized { get; set; }
	}

	public interface IAuditDefinition : IComponent
	{
		int AuditDefinitionKey { get; set; }
		string AuditCode { get; set; }
		string Description { get; set; }
		IStockArea StockArea { get; set; }
		IEventHandler AuditCriteriaFormula { get; set; }
	}

	public interface IStockLotInfo
	{
		double Quantity { get; }
	}

	public interface ILotTransaction
	{
		double Quantity { get; }
	}
}
