/*
 * Returns an XML reader over the COSTINGMETHOD node of the inherited configuration source.
 */
using System.Xml;
using Welririx.Core;
using Welririx.Core.Configuration;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	public class DropdownSource : XMLConfigSource
	{
		public DropdownSource():base()
		{
		}

		public Result GetData( 
			out XmlTextReader reader)
		{
			return FindNode( out reader, "COSTINGMETHOD");
		}
	}
}
