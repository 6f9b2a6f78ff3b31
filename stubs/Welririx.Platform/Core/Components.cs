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
		}
	}
}
