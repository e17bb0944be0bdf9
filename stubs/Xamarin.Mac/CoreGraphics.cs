// Stand-in for Xamarin.Mac's CoreGraphics: DordaVo only imports the namespace, so one empty type keeps it in being.
namespace CoreGraphics
{
	public struct CGRect
	{
	}
}
