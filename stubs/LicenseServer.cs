// Stand-in for the licence server, which cannot be reached from here: it refuses every request.
namespace GarmeZo.Updates
{
	public static class LicenseServer
	{
		/// <summary>
		/// Activates a key for the product (a null key asks for a key to be sent to the address);
		/// always refused, with the reason in message.
		/// </summary>
		public static bool Activate(string product, string key, string email, out string message)
		{
			message = "The licence server refused the request.";
			return false;
		}
	}
}
