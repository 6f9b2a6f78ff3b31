// Stand-in of the Welririx platform: the monikers of the stand-in components.
namespace Welririx.Core
{
	internal static class Components
	{
		static bool registered;

		public static void RegisterAll()
		{
			if (registered) return;
			registered = true;
			ServerApplication.Register("Welririx.Inventory.StockArea", typeof(Inventory.StockArea.StockAreaComponent));
			ServerApplication.Register("Welririx.Inventory.StockAreaCollection", typeof(Inventory.StockArea.StockAreaCollection));
			ServerApplication.Register("Welririx.Inventory.StockLocation", typeof(Inventory.StockLocation.StockLocationComponent));
			ServerApplication.Register("Welririx.Inventory.StockLocationCollection", typeof(Inventory.StockLocation.StockLocationCollection));
			ServerApplication.Register("Welririx.Inventory.StockInformation", typeof(Inventory.StockInformation.StockInformationComponent));
			ServerApplication.Register("Welririx.Inventory.StockInformationCollection", typeof(Inventory.StockInformation.StockInformationCollection));
			ServerApplication.Register("Welririx.Inventory.PartCatalog", typeof(Inventory.PartCatalog.PartCatalogComponent));
			ServerApplication.Register("Welririx.Inventory.AuditDefinition", typeof(Inventory.AuditDefinition.AuditDefinitionComponent));
			ServerApplication.Register("Welririx.Inventory.AuditDefinitionCollection", typeof(Inventory.AuditDefinition.AuditDefinitionCollection));
			ServerApplication.Register("Welririx.Core.WelririxEvent", typeof(Events.WelririxEvent));
			ServerApplication.Register("Welririx.Core.EventHandler", typeof(Events.EventHandler));
			ServerApplication.Register("Welririx.Resources.Employee", typeof(Resources.Employee.EmployeeComponent));
		}
	}
}
