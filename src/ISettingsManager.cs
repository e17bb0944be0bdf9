/*
 * Contract for a service that exposes the application Settings and loads them.
 */
namespace DordaVo
{
	public interface ISettingsManager
	{
		Settings Settings { get; }

		void Load ();
	}
}
