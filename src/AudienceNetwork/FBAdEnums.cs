/*
 * Enums for on-screen ad placement and banner or rectangle ad sizes.
 */
namespace AudienceNetwork
{
	public enum AdPosition {
		CUSTOM = 0,
		TOP,
		BOTTOM,
	}
	
	public enum AdSize {
		BANNER_HEIGHT_50 = 0,
		BANNER_HEIGHT_90,
		RECTANGLE_HEIGHT_250,
	}
}
