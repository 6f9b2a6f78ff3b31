// Stand-in of the Welririx platform: small resource values held by stock areas and locations.
namespace Welririx.Resources
{
	public class UnitOfMeasure
	{
		public string Code { get; set; }

		public UnitOfMeasure()
		{
			Code = "";
		}
	}

	public class Asset
	{
		public int AssetKey { get; set; }
		public string UnitID { get; set; }

		public Asset()
		{
			AssetKey = 1;
			UnitID = "";
		}
	}

	public interface IAssetType
	{
		string AssetType { get; set; }
	}

	public class AssetTypeValue : IAssetType
	{
		public string AssetType { get; set; }

		public AssetTypeValue()
		{
			AssetType = "";
		}
	}
}
